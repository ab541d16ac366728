// Stand-in: portal framework namespaces that this part only names in "using" lines.
namespace Dev.Common.Rules { }
namespace Dev.Common.Services { }
namespace Dev.Web.Common.CommonHelper { }
namespace Dev.Web.Common.Rules { }
namespace Dev.Web.Common.Services { }
namespace Dev.Web.Common.Vacation { }
namespace HR.XmlLocalization { }
