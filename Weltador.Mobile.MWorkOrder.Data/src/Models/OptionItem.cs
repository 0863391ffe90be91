/*
 * One selectable entry with a name, alternate id, item number, selected flag and display text.
 */
namespace Weltador.Mobile.MWorkOrder.Data.Models
{
    public class OptionItem
    {
        public string Name { get; set; }
        public string AltId { get; set; }
        public long ItemNo { get; set; }
        public bool Selected { get; set; }
        public string DisplayName { get; set; }
    }
}
