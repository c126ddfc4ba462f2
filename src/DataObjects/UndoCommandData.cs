/*
 * Plain holder of two layer ids, project settings and a nullable flag.
 */
using System;
using Chameleon.MainCalculator;
namespace Chameleon.DataObjects
{
    public class UndoCommandData
    {
        public Guid PreviousLayerId { get; set; }
        public Guid LayerId { get; set; }
        public ProjectSettings ProjectSettings { get; set; }
        public bool? Something { get; set; }
    }
}
