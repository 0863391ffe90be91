namespace WelriVio.Database
{
   public interface IColumnSpecAndValue : INullableTypedColumnSpec, IColumnUpdateSpec
   {
      /// <summary>
      /// Pairs a typed, nullable column with the value to write into it.
      /// </summary>
      object Value { get; }
      int ValueIndex { get; }   // This is the index of the parameter, if not -1
   }
}
