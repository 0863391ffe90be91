namespace WelriVio.UI.Forms
{
    /// <summary>
    /// Where a layout puts a field.
    /// </summary>
    public class FieldLayoutData
    {
        public FieldLayoutData(string fieldId, int row, int column)
        {
            FieldId = fieldId;
            Row = row;
            Column = column;
        }

        public string FieldId { get; }

        public int Row { get; }

        public int Column { get; }
    }
}
