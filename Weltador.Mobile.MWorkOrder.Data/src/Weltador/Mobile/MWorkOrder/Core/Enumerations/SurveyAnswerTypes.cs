/*
 * Eleven answer types in declaration order, from NUMERICAL at 0 through TIME at 10.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Enumerations
{
	public enum SurveyAnswerTypes
	{
		NUMERICAL,
		OPEN_ENDED,
		YES_NO,
		MULTI_CHOICE,
		STATEMENT,
		SIGNATURE,
		PICTURE,
		SURVEY,
		DATE_TIME,
		DATE,
		TIME
	}
}
