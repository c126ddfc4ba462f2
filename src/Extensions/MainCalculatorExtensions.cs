using Rhino.Geometry;
using System.Collections.Generic;

namespace Chameleon.Extensions
{
    public static class MainCalculatorExtensions
    {
        /// <summary>
        /// Appends each brep in order to this one, changing it in place.
        /// </summary>
        public static void AppendMany(this Brep brep, List<Brep> breps)
        {
            foreach(var b in breps)
                brep.Append(b);
        }
    }
}
