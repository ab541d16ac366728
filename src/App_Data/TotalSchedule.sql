-- 전사일정 database (SQLite). start.sh creates App_Data/TotalSchedule.db from this file.

-- 일정 (p1 ~ p19 of the handler's schins)
CREATE TABLE TOTALSCHEDULE (
    SEQ               INTEGER PRIMARY KEY AUTOINCREMENT,
    EMAIL_ALIAS       TEXT NOT NULL,      -- writer
    SCHEDULE_CATEGORY TEXT,               -- 'PRIVA', 'ORGAN', 'COMPA', 'CPKN0'
    WRITE_DATE        TEXT,
    SCHEDULE_TYPE     INTEGER,
    SCHEDULE_COLOR    TEXT,
    HOLIDAY_TYPE      TEXT,
    LOCATION          TEXT,
    TITLE             TEXT,
    CONTENTS          TEXT,
    START_DT          TEXT NOT NULL,      -- yyyy-MM-dd HH:mm
    END_DT            TEXT NOT NULL,      -- yyyy-MM-dd HH:mm
    CATEGORY_TYPE     TEXT,               -- p11
    REPEAT_TYPE       TEXT,               -- 00 none, dd, ww, mm, yy
    REPEAT_VALUE      INTEGER,            -- every n days, weeks, months, years
    SCHEDULE_EXPIRE   TEXT,               -- yyyy-MM-dd, last day of a repeat
    EMAIL_ALERT       TEXT,
    REMIND            TEXT,
    ALL_DAY           INTEGER,            -- 1 all day
    DEPT_CODE         TEXT,               -- writer's dept
    FREE_SHARE_YN     TEXT                -- p19
);

-- 일정 공유 대상: CATEGORY_TYPE_CODE 0 user (EMAIL_ALIAS), 2 dept (CATEGORY_CODE, SUB_DEPT_YN 1 with sub-depts), 3 P
CREATE TABLE TOTALSCHEDULE_SHARE (
    SEQ                    INTEGER NOT NULL,
    CATEGORY_TYPE_CODE     TEXT,
    CATEGORY_CODE          TEXT,
    SCHEDULE_CATEGORY_TYPE TEXT,
    SUB_DEPT_YN            TEXT,
    EMAIL_ALIAS            TEXT,
    LOGIN_USER             TEXT
);

-- 통합일정 조회방법: OWNER_UUID shares the whole calendar with TARGET_UUID
CREATE TABLE SCHEDULE_SHARE_USER (
    SHARE_KEY   INTEGER PRIMARY KEY AUTOINCREMENT,
    OWNER_UUID  TEXT NOT NULL,
    TARGET_UUID TEXT NOT NULL,
    APPROVE_YN  TEXT NOT NULL DEFAULT 'N',
    UNIQUE (OWNER_UUID, TARGET_UUID)
);

-- Filled by the portal, not by this program
CREATE TABLE COMPANY_CALENDAR (
    COMP_CODE            TEXT NOT NULL,
    CAL_DATE             TEXT NOT NULL,   -- yyyy-MM-dd
    CAL_DATE_TITLE       TEXT,
    CAL_DATE_GUBUN_COLOR TEXT
);

CREATE TABLE EP_DEPT (
    DEPT_CODE        TEXT PRIMARY KEY,
    DEPT_NAME        TEXT,
    COMP_CODE        TEXT,
    PARENT_DEPT_CODE TEXT
);

CREATE TABLE EP_USER (
    EMAIL_ALIAS TEXT PRIMARY KEY,
    USER_NAME   TEXT,
    UUID        TEXT,
    DEPT_CODE   TEXT,
    COMP_CODE   TEXT
);
