// Namespaces that files import but whose contents are not part of this project.
namespace Messages { }
namespace EZMobile { }
namespace EZReplayKit { }
namespace Pilgrims { }
