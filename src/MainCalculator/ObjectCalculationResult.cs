/*
 * Carries the calculation outcome for one Rhino object: its id, center point, height, sector,
 * category, dimension, per-category results, footprint area and layer color. The object counts as
 * valid exactly when Error is null or empty.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Rhino.Collections;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Rhino;
using System.Drawing;

namespace Chameleon.MainCalculator
{
    public class ObjectCalculationResult
    {
        public ObjectCalculationResult()
        {
            // Starts as an empty list so callers can add results without a null check.
            this.CategoryResults = new List<CategoryCalculationsResult>();
        }

        public Guid RhinoObjectId { get; set; }
        public Point3d CenterPoint { get; set; }
        public double OriginalObjectHeight { get; set; }
        public Guid SectorId { get; set; }

        public Guid ObjectCategoryId { get; set; }
        public ObjectDimension ObjectDimension { get; set; }

        public List<CategoryCalculationsResult> CategoryResults { get; set; }

        public double BuildingFootprintArea { get; set; }

        public string Error { get; set; }

        public Color LayerColor { get; set; }

        public bool IsValid
        {
            get
            {
                return String.IsNullOrEmpty(Error);
            }
        }
    }
}
