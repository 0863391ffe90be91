using System;

namespace WelriVio.UI.Fields
{
    public class SignatureField : Field
    {
        public SignatureField()
        {
            FieldType = "SignatureField";
        }

        // ********** overrides FormatValue, Field begin **********
        /// <summary>
        /// <inheritdoc cref="Field.FormatValue"/>
        /// 
        /// The SignatureField will return the field's byte array value as a Base64 string if the value has been set.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public override string FormatValue(object value)
        {
            // Base64 is used only when the field has a value and Value is a byte array; note that
            // this encodes Value, not the value argument.
            return HasValue ? Value is byte[] byteArray ? Convert.ToBase64String(byteArray) : base.FormatValue(value) : base.FormatValue(value);
        }
        // ********** overrides FormatValue, Field end **********
    }
}
