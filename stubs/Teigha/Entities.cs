// Stand-in for the ODA Drawings SDK's entities (Teigha.DatabaseServices): plain data in memory,
// with only the members that the project calls.
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public enum AttachmentPoint
    {
        BaseLeft,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public enum AnnotativeStates
    {
        False,
        True,
        NotApplicable
    }

    /// <summary>
    /// Only the layer is kept here; the SDK's entities also carry colour, linetype, line weight and
    /// other common properties, which this stub lacks and its text file never holds.
    /// </summary>
    public abstract class Entity : DBObject
    {
        public ObjectId LayerId { get; set; }

        internal override void Write(Row row)
        {
            row.Set("layer", LayerId);
        }

        internal override void Read(Row row, Database db)
        {
            LayerId = row.Id(db.LayerTableId, "layer");
        }
    }

    public class Line : Entity
    {
        public Point3d StartPoint { get; set; }
        public Point3d EndPoint { get; set; }

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("start", StartPoint);
            row.Set("end", EndPoint);
        }

        internal override void Read(Row row, Database db)
        {
            base.Read(row, db);
            StartPoint = row.Point("start");
            EndPoint = row.Point("end");
        }
    }

    public class Circle : Entity
    {
        public Point3d Center { get; set; }
        public double Diameter { get; set; }

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("center", Center);
            row.Set("diameter", Diameter);
        }

        internal override void Read(Row row, Database db)
        {
            base.Read(row, db);
            Center = row.Point("center");
            Diameter = row.Number("diameter");
        }
    }

    public class DBText : Entity
    {
        public AttachmentPoint Justify { get; set; }
        public Point3d AlignmentPoint { get; set; }
        public double Rotation { get; set; }
        public string TextString { get; set; }
        public double Height { get; set; }
        public double WidthFactor { get; set; } = 1.0;
        public ObjectId TextStyleId { get; set; }
        public AnnotativeStates Annotative { get; set; }

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("justify", Justify);
            row.Set("alignmentPoint", AlignmentPoint);
            row.Set("rotation", Rotation);
            row.Set("text", TextString);
            row.Set("height", Height);
            row.Set("widthFactor", WidthFactor);
            row.Set("style", TextStyleId);
            row.Set("annotative", Annotative);
        }

        internal override void Read(Row row, Database db)
        {
            base.Read(row, db);
            Justify = row.Enum<AttachmentPoint>("justify");
            AlignmentPoint = row.Point("alignmentPoint");
            Rotation = row.Number("rotation");
            TextString = row.Get("text");
            Height = row.Number("height");
            WidthFactor = row.Number("widthFactor");
            TextStyleId = row.Id(db.TextStyleTableId, "style");
            Annotative = row.Enum<AnnotativeStates>("annotative");
        }
    }

    public class AlignedDimension : Entity
    {
        public Point3d XLine1Point { get; set; }
        public Point3d XLine2Point { get; set; }
        public Point3d DimLinePoint { get; set; }
        public ObjectId DimensionStyle { get; set; }
        public string DimensionText { get; set; }

        internal override void Write(Row row)
        {
            base.Write(row);
            row.Set("xLine1", XLine1Point);
            row.Set("xLine2", XLine2Point);
            row.Set("dimLine", DimLinePoint);
            row.Set("style", DimensionStyle);
            row.Set("text", DimensionText);
        }

        internal override void Read(Row row, Database db)
        {
            base.Read(row, db);
            XLine1Point = row.Point("xLine1");
            XLine2Point = row.Point("xLine2");
            DimLinePoint = row.Point("dimLine");
            DimensionStyle = row.Id(db.DimStyleTableId, "style");
            DimensionText = row.Get("text");
        }
    }
}
