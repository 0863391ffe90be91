using System.Runtime.Serialization;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;
using WelriVio.UI;
namespace Weltador.Mobile.MWorkOrder.Data.NavParams
{
    /// <summary>
    /// Navigation parameter for the SurveySelection and SurveyRegistration pages
    /// </summary>
    [DataContract]
    public class SurveyNavParam : NavigationParameter<SurveyNavParam>
    {
        /// <summary>
        /// Contains the entry point where this page got called from
        /// </summary>
        [DataMember]
        public SurveyEntryPoint EntryPoint { get; private set; }

        /// <summary>
        /// Contains survey ids of the selected surveys that needs to be loaded in SurveyRegistration Page.
        /// </summary>
        [DataMember]
        public string[] SurveyIds { get; private set; }

        /// <summary>
        /// Private so the ForSurveyEntryPoint factories are the only way to build one outside
        /// serialization.
        /// </summary>
        private SurveyNavParam()
        {
        }

        /// <summary>
        /// Creates a new SurveyNavParam instance from the given SurveyEntryPoint.
        /// </summary>
        /// <param name="surveyEntryPoint">Represents the Survey Entry point where it is going to use this parameter.</param>
        /// <returns>SurveyNavParam</returns>
        public static SurveyNavParam ForSurveyEntryPoint(SurveyEntryPoint surveyEntryPoint)
        {
            // SurveyIds stays null here; pages reading it must handle a parameter that carries
            // only an entry point.
            return new SurveyNavParam { EntryPoint = surveyEntryPoint };
        }

        /// <summary>
        /// Creates a new SurveyNavParam instance from the given SurveyEntryPoint and Survey Id.
        /// </summary>
        /// <param name="entryPoint">Represents the Survey Entry point where it is going to use this parameter.</param>
        /// <param name="surveyId">Represents the Survey Id.</param>
        /// <returns>SurveyNavParam</returns>
        public static SurveyNavParam ForSurveyEntryPoint(SurveyEntryPoint entryPoint, string surveyId)
        {
            // A single id is wrapped in a one-element array so the registration page always reads
            // ids the same way.
            return new SurveyNavParam
                   {
                       EntryPoint = entryPoint,
                       SurveyIds = new []{ surveyId }
                   };
        }

        /// <summary>
        /// Creates a new SurveyNavParam instance from the given SurveyEntryPoint and Survey Id.
        /// </summary>
        /// <param name="surveyEntryPoint">Represents the Survey Entry point where it is going to use this parameter.</param>
        /// <param name="surveyIds">Represents the Survey Id.</param>
        /// <returns>SurveyNavParam</returns>
        public static SurveyNavParam ForSurveyEntryPoint(SurveyEntryPoint surveyEntryPoint, string[] surveyIds)
        {
            // The array is stored as passed, not copied, so later changes by the caller show
            // through; a null array is kept as null.
            return new SurveyNavParam
                   {
                       EntryPoint = surveyEntryPoint,
                       SurveyIds = surveyIds
                   };
        }
    }
}
