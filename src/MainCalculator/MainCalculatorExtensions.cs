/*
 * Appends each brep of a list onto one target brep, in list order.
 */
using Rhino.Geometry;
using System.Collections.Generic;

namespace Chameleon.MainCalculator
{
  public static class MainCalculatorExtensions
  {
    public static void AppendMany(this Brep brep, List<Brep> breps)
    {
      foreach (var item in breps)
        brep.Append(item);
    }
  }
}
