/*
 * Holds one calendar entry as plain strings: title, start and end, colours, category, writer,
 * location and rendering. Three constructors each fill a different subset of fields, and any field
 * a constructor skips stays null until its setter is called. Every property only reads or writes
 * its own backing field, with no checks or conversion, so start and end stay exactly as the
 * strings that were passed in.
 */
namespace TotalScheduleNew
{
    class MyDateList
    {
        /// <summary>
        /// Sets title, start, end, textColor, category, rendering and color, and leaves id,
        /// backgroundColor, borderColor, constraint, writer and location null. Every parameter is a
        /// string, so the overloads differ only in argument count (7, 11 and 10), and a new
        /// overload must not reuse one of these counts.
        /// </summary>
        public MyDateList(string title, string start, string end, string textcolor, string category, string rendering, string color)
        {
            this.title = title;
            this.start = start;
            this.end = end;
            this.textColor = textcolor;
            this.category = category;
            this.rendering = rendering;
            this.color = color;
        }
        /// <summary>
        /// This is the only constructor that sets constraint. It leaves rendering and color null.
        /// </summary>
        public MyDateList(string id, string title, string start, string end, string textcolor, string backgroundcolor, string bordercolor, string constraint, string category, string writer, string location)
        {
            this.id = id;
            this.title = title;
            this.start = start;
            this.end = end;
            this.textColor = textcolor;
            this.backgroundColor = backgroundcolor;
            this.borderColor = bordercolor;
            this.constraint = constraint;
            this.category = category;
            this.writer = writer;
            this.location = location;
        }
        /// <summary>
        /// Same as the eleven-argument overload minus constraint, so constraint stays null here.
        /// </summary>
        public MyDateList(string id, string title, string start, string end, string textcolor, string backgroundcolor, string bordercolor, string category, string writer, string location)
        {
            this.id = id;
            this.title = title;
            this.start = start;
            this.end = end;
            this.textColor = textcolor;
            this.backgroundColor = backgroundcolor;
            this.borderColor = bordercolor;           
            this.category = category;
            this.writer = writer;
            this.location = location;
        }

        /// <summary>
        /// These back the properties below, and no property validates or normalises what is stored.
        /// </summary>
        private string _id;
        private string _title;
        private string _start;
        private string _end;
        private string _textColor;
        private string _backgroundColor;
        private string _borderColor;
        private string _constraint;
        private string _category;
        private string _writer;
        private string _location;
        private string _rendering;
        private string _color;

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string start
        {
            get { return _start; }
            set { _start = value; }
        }

        public string end
        {
            get { return _end; }
            set { _end = value; }
        }

        public string textColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }

        public string backgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }

        public string borderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        public string constraint
        {
            get { return _constraint; }
            set { _constraint = value; }
        }

        public string category
        {
            get { return _category; }
            set { _category = value; }
        }

        public string writer
        {
            get { return _writer; }
            set { _writer = value; }
        }

        public string location
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary>
        /// Only the seven-argument constructor or this setter fills rendering and color.
        /// </summary>
        public string rendering
        {
            get { return _rendering; }
            set { _rendering = value; }
        }

        public string color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
