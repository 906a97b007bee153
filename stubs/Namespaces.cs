// Stand-in: the namespaces MadCommons, MadCommons_MMC and Commons_Basic_Funcs, which some
// scripts name in using-directives only. The library they came from is not here; nothing
// resolves into them, so they are declared empty.
namespace MadCommons { }
namespace MadCommons_MMC { }
namespace Commons_Basic_Funcs { }
