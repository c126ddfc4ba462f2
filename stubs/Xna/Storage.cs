// Stands in for XNA 3.1's Microsoft.Xna.Framework.Storage (StorageContainer.TitleLocation) and GamerServices namespaces.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    internal static class StorageContainer
    {
        public static string TitleLocation => AppContext.BaseDirectory;
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class Guide { }
}
