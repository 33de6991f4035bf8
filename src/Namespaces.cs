// Namespaces of the game's own code that src files import but that hold no type of their own
// here. A using directive needs its namespace to exist; the types those files use are global.

namespace Core
{
}

namespace Core.Data
{
}

namespace Core.Network
{
}

namespace ExplorerPlayer
{
}

namespace Ext
{
}

namespace OpenWorldNetwork
{
}

namespace Tac
{
}
