using WelriVio.Data;

namespace Weltador.Mobile.MWorkOrder.Data
{
    /// <summary>
    /// A home screen option (a state group of the work orders) and whether it is shown.
    /// </summary>
    [Table]
    [Index(Name = "ix_mtg_sub_menu_disposition", Columns = "MenuId", Unique = true)]
    public class MtgSubMenuDispositionRow : RowBase
    {
        bool _enabled;
        [Column(Storage="_enabled")]
        public bool Enabled
        {
            set { if (_enabled != value) SetProperty(ref this._enabled, value, "Enabled"); }
            get { return this._enabled; }
        }

        string _menuId;
        [Column(Storage="_menuId", Mandatory=true)]
        public string MenuId
        {
            set { if (_menuId != value) SetProperty(ref this._menuId, value, "MenuId"); }
            get { return this._menuId; }
        }
    }
}
