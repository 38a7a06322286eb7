/*
 * Describes viewer grid columns by name, header, attribute, field type and quantity flag, plus a
 * cell wrapper.
 */
using System;
 


namespace MileLin.VelsaNo.ViewerForms
{
    public class Column
    {
        public string Name;
        public string HeaderText;
        public string Attribute;
        FieldType type;
        public bool QtyFiled;
        public Column() { }
        public Column(string Name_, string HeaderText_, string Attribute_, FieldType type_, bool QtyFiled_)
        { Name = Name_; HeaderText = HeaderText_; Attribute = Attribute_; type = type_; QtyFiled = QtyFiled_; }

    }
    public class Cell
    {
        public object value;
        /// <summary>
        /// Null values render as an empty string instead of throwing.
        /// </summary>
        public override string ToString() { if (value != null) return value.ToString(); else { return ""; } }
    }

}
