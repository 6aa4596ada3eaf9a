// 脚本 using 到的命名空间（其内容并入 HeadMaster.Event/HeadMaster.Data）
namespace HeadMaster.Render { }
namespace HeadMaster.Utils { }
namespace HeadMaster.Util { }
namespace HeadMaster.Core { }
namespace HeadMaster.UI { }
