/*
 * Field that carries an Address and marks itself with the FieldType "AddressField".
 */
using WelriVio.UI.Controls;

namespace WelriVio.UI.Fields
{
    public class AddressField : Field
    {
        public Address Address
        {
            get => _address;
            set => SetProperty(ref _address, value);
        }

        private Address _address;

        public AddressField() : base()
        {
            FieldType = "AddressField";
        }
    }
}
