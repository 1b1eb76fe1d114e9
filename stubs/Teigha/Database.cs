// Stand-in for the ODA Drawings SDK's Teigha.DatabaseServices, which can't be had here: a drawing
// in memory, with only the members that the project calls. SaveAs writes it as plain text, not as
// DWG: the version, then one line a record or entity, its kind and its properties, each record
// that it refers to by name. ReadDwgFile reads such a file back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Teigha.Colors;
using Teigha.Geometry;

namespace Teigha.DatabaseServices
{
    public enum OpenMode
    {
        ForRead,
        ForWrite
    }

    public enum DwgVersion
    {
        AC1800
    }

    public struct ObjectId
    {
        readonly DBObject target;

        internal ObjectId(DBObject target)
        {
            this.target = target;
        }

        public static ObjectId Null
        {
            get { return new ObjectId(); }
        }

        public bool IsNull
        {
            get { return target == null; }
        }

        /// <summary>
        /// The mode is ignored and the object itself comes back, so a change made to something
        /// opened ForRead goes through here, where the SDK refuses it with an error.
        /// </summary>
        public DBObject GetObject(OpenMode mode)
        {
            return target;
        }
    }

    public abstract class DBObject : IDisposable
    {
        // What SaveAs writes of the object, and what ReadDwgFile reads back into it.
        internal virtual void Write(Row row)
        {
        }

        internal virtual void Read(Row row, Database db)
        {
        }

        public void Dispose()
        {
        }
    }

    public class Database : IDisposable
    {
        readonly BlockTable blocks = new BlockTable();
        readonly LayerTable layers = new LayerTable();
        readonly LinetypeTable linetypes = new LinetypeTable();
        readonly TextStyleTable textStyles = new TextStyleTable();
        readonly DimStyleTable dimStyles = new DimStyleTable();
        readonly BlockTableRecord modelSpace;

        /// <summary>
        /// Both arguments are ignored: the drawing always starts with the Continuous linetype,
        /// layer 0 and model space only, whereas the SDK's default drawing also holds other
        /// records, such as the Standard text style.
        /// </summary>
        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            ObjectId continuous = linetypes.Add(new LinetypeTableRecord { Name = "Continuous", AsciiDescription = "Solid line" });
            layers.Add(new LayerTableRecord { Name = "0", LinetypeObjectId = continuous });
            modelSpace = new BlockTableRecord { Name = BlockTableRecord.ModelSpace, Database = this };
            blocks.Add(modelSpace);
        }

        public ObjectId BlockTableId
        {
            get { return new ObjectId(blocks); }
        }

        public ObjectId LayerTableId
        {
            get { return new ObjectId(layers); }
        }

        public ObjectId LinetypeTableId
        {
            get { return new ObjectId(linetypes); }
        }

        public ObjectId TextStyleTableId
        {
            get { return new ObjectId(textStyles); }
        }

        public ObjectId DimStyleTableId
        {
            get { return new ObjectId(dimStyles); }
        }

        /// <summary>
        /// fileSharing, allowCPConversion and password are ignored here, unlike in the SDK, which
        /// uses them when it opens a DWG.
        /// </summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            List<Row> rows = File.ReadAllLines(fileName).Skip(1).Select(Row.Parse).ToList();
            // Every record is in its table by name before any property is read, since a layer
            // refers to a linetype that comes after it.
            List<DBObject> objects = new List<DBObject>();
            foreach (Row row in rows)
            {
                DBObject obj = (DBObject)Activator.CreateInstance(typeof(Database).Assembly.GetType(typeof(DBObject).Namespace + "." + row.Kind));
                SymbolTableRecord record = obj as SymbolTableRecord;
                if (record != null)
                {
                    record.Name = row.Get("name");
                    SymbolTable table = TableOf(record);
                    obj = (table.Has(record.Name) ? table[record.Name] : table.Add(record)).GetObject(OpenMode.ForWrite);
                }
                objects.Add(obj);
            }
            for (int i = 0; i < rows.Count; i++)
            {
                objects[i].Read(rows[i], this);
            }
            foreach (Entity entity in objects.OfType<Entity>())
            {
                modelSpace.AppendEntity(entity);
            }
        }

        public void SaveAs(string fileName, DwgVersion version)
        {
            List<string> lines = new List<string> { version.ToString() };
            foreach (SymbolTable table in new SymbolTable[] { layers, linetypes, textStyles, dimStyles })
            {
                lines.AddRange(table.Records.Select(Row.Of));
            }
            lines.AddRange(modelSpace.Entities.Select(Row.Of));
            File.WriteAllLines(fileName, lines);
        }

        public void Dispose()
        {
        }

        SymbolTable TableOf(SymbolTableRecord record)
        {
            if (record is LayerTableRecord)
                return layers;
            if (record is LinetypeTableRecord)
                return linetypes;
            if (record is TextStyleTableRecord)
                return textStyles;
            return dimStyles;
        }
    }

    // One line of the text drawing: the kind, then key=value cells separated by tabs.
    internal sealed class Row
    {
        public readonly string Kind;
        readonly List<string> cells = new List<string>();
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        Row(string kind)
        {
            Kind = kind;
        }

        public static string Of(DBObject obj)
        {
            Row row = new Row(obj.GetType().Name);
            obj.Write(row);
            return row.Kind + "\t" + string.Join("\t", row.cells);
        }

        public static Row Parse(string line)
        {
            string[] cells = line.Split('\t');
            Row row = new Row(cells[0]);
            foreach (string cell in cells.Skip(1))
            {
                int eq = cell.IndexOf('=');
                row.values[cell.Substring(0, eq)] = cell.Substring(eq + 1);
            }
            return row;
        }

        public void Set(string key, object value)
        {
            cells.Add(key + "=" + Format(value));
        }

        public string Get(string key)
        {
            return values[key];
        }

        public double Number(string key)
        {
            return double.Parse(values[key], CultureInfo.InvariantCulture);
        }

        public double[] Numbers(string key)
        {
            return values[key].Trim('(', ')').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        public bool Flag(string key)
        {
            return bool.Parse(values[key]);
        }

        public T Enum<T>(string key)
        {
            return (T)System.Enum.Parse(typeof(T), values[key]);
        }

        public Point3d Point(string key)
        {
            double[] c = Numbers(key);
            return new Point3d(c[0], c[1], c[2]);
        }

        public Color Color(string key)
        {
            string[] parts = values[key].Split(':', ',');
            if (parts[0] == ColorMethod.ByColor.ToString())
                return Teigha.Colors.Color.FromRgb(byte.Parse(parts[1]), byte.Parse(parts[2]), byte.Parse(parts[3]));
            return Teigha.Colors.Color.FromColorIndex((ColorMethod)System.Enum.Parse(typeof(ColorMethod), parts[0]), short.Parse(parts[1]));
        }

        public ObjectId Id(ObjectId tableId, string key)
        {
            string name = values[key];
            return name.Length == 0 ? ObjectId.Null : ((SymbolTable)tableId.GetObject(OpenMode.ForRead))[name];
        }

        static string Format(object value)
        {
            if (value is ObjectId)
            {
                ObjectId id = (ObjectId)value;
                return id.IsNull ? "" : ((SymbolTableRecord)id.GetObject(OpenMode.ForRead)).Name;
            }
            if (value is double[])
                return string.Join(",", ((double[])value).Select(d => Format(d)));
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
