/*
 * Declares the column mapping for AddressPresentation. Each property is backed by a private field
 * that its ColumnAttribute names in Storage, and each setter calls SetProperty with the property's
 * own name. The class attributes map the type to fnd$address_presentation and declare a unique
 * index on CountryCode. CountryCode is the only column flagged as mandatory and server primary
 * key.
 */
using System;
using WelriVio.Data;

namespace WelriVio.AppData.Model
{
    [global::WelriVio.Data.TableAttribute(Name = "fnd$address_presentation", Class = global::WelriVio.Database.MetaTableClass.Normal)]
    [global::WelriVio.Data.IndexAttribute(Name = "ix_address_presentation", Columns = "CountryCode", Unique = true)]
    public partial class AddressPresentation
    {
        private global::System.String _displayLayout;

        /// <summary>
        /// Storage names the backing field _displayLayout as a string, and SetProperty gets the
        /// property name as a literal. Rename the field or property together with these strings.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute(Storage = "_displayLayout")]
        public String DisplayLayout
        {
            get { return _displayLayout; }
            set { SetProperty(ref _displayLayout, value, "DisplayLayout"); }
        }

        private global::System.String _editLayout;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_editLayout")]
        public String EditLayout
        {
            get { return _editLayout; }
            set { SetProperty(ref _editLayout, value, "EditLayout"); }
        }

        /// <summary>
        /// Nullable, so a row can hold no value for this flag, unlike a plain FndBoolean.
        /// </summary>
        private FndBoolean? _defaultDisplayLayout;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_defaultDisplayLayout")]
        public FndBoolean? DefaultDisplayLayout
        {
            get { return _defaultDisplayLayout; }
            set { SetProperty(ref _defaultDisplayLayout, value, "DefaultDisplayLayout"); }
        }

        private FndBoolean? _defaultEditLayout;

        [global::WelriVio.Data.ColumnAttribute(Storage = "_defaultEditLayout")]
        public FndBoolean? DefaultEditLayout
        {
            get { return _defaultEditLayout; }
            set { SetProperty(ref _defaultEditLayout, value, "DefaultEditLayout"); }
        }

        private global::System.String _countryCode;

        /// <summary>
        /// CountryCode is the only column of the unique index above, so the declared mapping allows
        /// at most one row per country code.
        /// </summary>
        [global::WelriVio.Data.ColumnAttribute(Storage = "_countryCode", Mandatory = true, ServerPrimaryKey = true)]
        public String CountryCode
        {
            get { return _countryCode; }
            set { SetProperty(ref _countryCode, value, "CountryCode"); }
        }
    }
}
