/*
 * Provides summaries for an object's technical specification values, one for alphanumeric rows and
 * one for numeric rows, both deriving from an abstract base that adds no members. Each subclass
 * holds its specification row as the primary row item, and a separate description string shown
 * under the localised Description label. GetKey builds the same three-part key in both classes
 * from the row's specification number, class and attribute. The base fixes SummaryBase's generic
 * argument to ObjectTechnicalSummary, so each subclass declares its own Path over its own type to
 * let lambdas reach members such as Description.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using System;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
    /// <summary>
    /// Closes SummaryBase over this abstract type instead of over each subclass, and its protected
    /// constructor lets only subclasses create instances.
    /// </summary>
    public abstract class ObjectTechnicalSummary : SummaryBase<ObjectTechnicalSummary>
    {
        protected ObjectTechnicalSummary()
        {
        }
    }

    [Summary]
    public class ObjectTechnicalAlphaSummary : ObjectTechnicalSummary
    {
        public const string DefaultLayoutName = "";
        private TechnicalSpecAlphanumRow _objectTechnical;

        /// <summary>
        /// Kept apart from the row; the constructor writes this field directly, so no notification
        /// fires during construction.
        /// </summary>
        private string _description;

        [SummaryRowItem(IsPrimary = true)]
        public TechnicalSpecAlphanumRow ObjectTechnical
        {
            get { return this._objectTechnical; }
            set
            {
                if (this._objectTechnical != value)
                {
                    this._objectTechnical = value;
                    this.OnPropertyChanged(() => this.ObjectTechnical);
                }
            }
        }

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.Description))]
        public string Description
        {
            get { return this._description; }
            // Unlike ObjectTechnical, this setter notifies on every assignment, even when the
            // value is unchanged.
            set
            {
                this._description = value;
                this.OnPropertyChanged(() => this.Description);
            }
        }
        
        public ObjectTechnicalAlphaSummary(TechnicalSpecAlphanumRow objectTech, string description)
        {
            this.ObjectTechnical = objectTech;
            this._description = description;
        }

        /// <summary>
        /// Registered both under DefaultLayoutName and without a name, and shows only the
        /// description.
        /// </summary>
        [SummaryLayout(Name = DefaultLayoutName)]
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            builder.AddRow(Path(x => x.Description));
        }

        /// <summary>
        /// The method returns the key that identifies the technical specification.
        /// </summary>
        /// <returns>The key that identifies the technical specification.</returns>
        public Tuple<long, string, string> GetKey()
        {
            // Reads the current ObjectTechnical row, so a call while that row is null throws
            // NullReferenceException. Rows with equal number, class and attribute give equal
            // tuples, because Tuple compares its components one by one.
            return new Tuple<long, string, string>(this.ObjectTechnical.TechnicalSpecNo, this.ObjectTechnical.TechnicalClass, this.ObjectTechnical.Attribute);
        }

        /// <summary>
        /// Typed to this class so the lambdas can reach its members; ObservableUtils.Path turns the
        /// expression into the path string the layout builder takes.
        /// </summary>
        private static string Path<P>(System.Linq.Expressions.Expression<Func<ObjectTechnicalAlphaSummary, P>> propertyExpression)
        {
            return ObservableUtils.Path(propertyExpression);
        }
        
    }
            
    [Summary]
    public class ObjectTechnicalNumericSummary : ObjectTechnicalSummary
    {
        public const string DefaultLayoutName = "";
        private TechnicalSpecNumericRow _objectTechnical;
        private string _description;

        [SummaryRowItem(IsPrimary = true)]
        public TechnicalSpecNumericRow ObjectTechnical
        {
            get { return this._objectTechnical; }
            set
            {
                if (this._objectTechnical != value)
                {
                    this._objectTechnical = value;
                    this.OnPropertyChanged(() => this.ObjectTechnical);
                }
            }
        }

        /// <summary>
        /// Writes the description field directly, so its setter's notification does not fire here.
        /// </summary>
        public ObjectTechnicalNumericSummary(TechnicalSpecNumericRow objectTech, string description)
        {
            this.ObjectTechnical = objectTech;
            this._description = description;
        }

        [SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = nameof(LocalisedStrings.Description))]
        public string Description
        {
            get { return this._description; }
            set
            {
                this._description = value;
                this.OnPropertyChanged(() => this.Description);
            }
        }

        [SummaryLayout(Name = DefaultLayoutName)]
        [SummaryLayout]
        public static void DefaultLayout(ISummaryLayoutBuilder builder)
        {
            // Adds the row's TechnicalUnit on a second row, which the alphanumeric layout does not
            // have.
            builder.AddRow(Path(x => x.Description));
            builder.AddRow(Path(x => x.ObjectTechnical.TechnicalUnit));
        }

        /// <summary>
        /// The method returns the key that identifies the technical specification.
        /// </summary>
        /// <returns>The key that identifies the technical specification.</returns>
        public Tuple<long, string, string> GetKey()
        {
            // Uses the same tuple shape as the alphanumeric summary, so keys from both kinds can
            // be compared and stored together.
            return new Tuple<long, string, string>(this.ObjectTechnical.TechnicalSpecNo, this.ObjectTechnical.TechnicalClass, this.ObjectTechnical.Attribute);
        }

        /// <summary>
        /// Plays the same role as the alphanumeric Path helper, typed to this class.
        /// </summary>
        private static string Path<P>(System.Linq.Expressions.Expression<Func<ObjectTechnicalNumericSummary, P>> propertyExpression)
        {
            return ObservableUtils.Path(propertyExpression);
        }
    }
}
