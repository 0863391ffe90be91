/*
 * Defines the XML shape of the UI meta model data and reads it with XmlSerializer. The root
 * element UiMetaModelData holds Entity elements, each with a Name attribute and Field child
 * elements. Each Field carries its settings as optional string attributes. Every setting is stored
 * as the raw attribute text and exposed through an XmlIgnore typed property that parses it on each
 * read. A missing or unparseable attribute reads as null, so callers choose their own defaults
 * with GetValueOrDefault.
 */
using System.Xml;
using System.Xml.Serialization;

namespace WelriVio.UI.Model
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class UiMetaModelData
    {

        private UiMetaModelDataEntity[] entityField;

        /// <summary>
        /// Each Entity child element of the root becomes one array item, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Entity", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UiMetaModelDataEntity[] Entities
        {
            get
            {
                return this.entityField;
            }
            set
            {
                this.entityField = value;
            }
        }

        /// <summary>
        /// Creates a new serializer on each call. XML that doesn't fit this shape makes Deserialize
        /// throw InvalidOperationException, which reaches the caller.
        /// </summary>
        public static UiMetaModelData Deserialize(XmlReader reader)
        {

            XmlSerializer ser = new XmlSerializer(typeof(UiMetaModelData));
            return (UiMetaModelData)ser.Deserialize(reader);
        }
    }

    /// <summary>
    /// One Entity element. Its Name is matched against meta table names converted to title case.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class UiMetaModelDataEntity
    {

        private UiMetaModelDataEntityField[] fieldField;

        private string nameField;

        /// <summary>
        /// The Field child elements of this entity, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Field", Form = System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public UiMetaModelDataEntityField[] Fields
        {
            get
            {
                return this.fieldField;
            }
            set
            {
                this.fieldField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }
    }

    /// <summary>
    /// One Field element. Its Name must equal a column PropertyName for its settings to take
    /// effect.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class UiMetaModelDataEntityField
    {

        private string nameField;

        /// <summary>
        /// The attributes are kept as raw strings, so an invalid value such as Hidden="maybe" is
        /// still read in and later parses to null instead of failing deserialization.
        /// </summary>
        private string xmlHiddenField;

        private string xmlHiddenWhenNullField;

        private string xmlHiddenWhenStarField;

        private string xmlTextFormatField;

        private string xmlContentTypeField;

        private string xmlMandatoryField;

        private string xmlReadOnlyField;

        private string xmlUpdateableField;

        private string xmlDecimalPlacesField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding white
        /// space. Anything else, such as "1" or "yes", gives null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? Hidden
        {
            get
            {
                bool result;
                return bool.TryParse(this.XmlHidden, out result) ? (bool?)result : null;
            }
        }

        /// <summary>
        /// Bound to the Hidden attribute; the typed Hidden property reads from here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Hidden")]
        public string XmlHidden
        {
            get
            {
                return this.xmlHiddenField;
            }
            set
            {
                this.xmlHiddenField = value;
            }
        }

        /// <summary>
        /// When true, the member's HiddenValues include null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? HiddenWhenNull
        {
            get
            {
                bool result;
                return bool.TryParse(this.XmlHiddenWhenNull, out result) ? (bool?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "HiddenWhenNull")]
        public string XmlHiddenWhenNull
        {
            get
            {
                return this.xmlHiddenWhenNullField;
            }
            set
            {
                this.xmlHiddenWhenNullField = value;
            }
        }

        /// <summary>
        /// When true, the member's HiddenValues include the string "*".
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? HiddenWhenStar
        {
            get
            {
                bool result;
                return bool.TryParse(this.XmlHiddenWhenStar, out result) ? (bool?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "HiddenWhenStar")]
        public string XmlHiddenWhenStar
        {
            get
            {
                return this.xmlHiddenWhenStarField;
            }
            set
            {
                this.xmlHiddenWhenStarField = value;
            }
        }


        /// <summary>
        /// Enum.TryParse is case-sensitive here. It also accepts numeric strings, including numbers
        /// that have no named value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Database.TextFormats? TextFormat
        {
            get
            {
                Database.TextFormats result;
                return Database.TextFormats.TryParse(this.XmlTextFormat, out result) ? (Database.TextFormats?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "TextFormat")]
        public string XmlTextFormat
        {
            get
            {
                return this.xmlTextFormatField;
            }
            set
            {
                this.xmlTextFormatField = value;
            }
        }


        /// <summary>
        /// Parsed like TextFormat. A parsed content type drives the member's date and number
        /// formats, and its ContentType after the enumeration and UI object rules.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ContentType? ContentType
        {
            get
            {
                ContentType result;
                return Model.ContentType.TryParse(this.XmlContentType, out result) ? (Model.ContentType?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ContentType")]
        public string XmlContentType
        {
            get
            {
                return this.xmlContentTypeField;
            }
            set
            {
                this.xmlContentTypeField = value;
            }
        }

        /// <summary>
        /// Can only make a column required. A column the meta model already requires stays required
        /// when this is false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? Mandatory
        {
            get
            {
                bool result;
                return bool.TryParse(this.XmlMandatory, out result) ? (bool?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Mandatory")]
        public string XmlMandatory
        {
            get
            {
                return this.xmlMandatoryField;
            }
            set
            {
                this.xmlMandatoryField = value;
            }
        }

        /// <summary>
        /// Consulted only when the meta model lets the column be inserted or updated.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? ReadOnly
        {
            get
            {
                bool result;
                return bool.TryParse(this.XmlReadOnly, out result) ? (bool?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "ReadOnly")]
        public string XmlReadOnly
        {
            get
            {
                return this.xmlReadOnlyField;
            }
            set
            {
                this.xmlReadOnlyField = value;
            }
        }

        /// <summary>
        /// A missing value means updateable; "false" makes the column insert-only.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool? Updateable
        {
            get
            {
                bool result;
                return bool.TryParse(this.XmlUpdateable, out result) ? (bool?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "Updateable")]
        public string XmlUpdateable
        {
            get
            {
                return this.xmlUpdateableField;
            }
            set
            {
                this.xmlUpdateableField = value;
            }
        }

        /// <summary>
        /// int.TryParse uses the current culture's number format. A value such as "2" limits the
        /// member's decimal places to at most 2.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public int? DecimalPlaces
        {
            get
            {
                int result;
                return int.TryParse(this.XmlDecimalPlaces, out result) ? (int?)result : null;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(AttributeName = "DecimalPlaces")]
        public string XmlDecimalPlaces
        {
            get
            {
                return this.xmlDecimalPlacesField;
            }
            set
            {
                this.xmlDecimalPlacesField = value;
            }
        }
    }
}
