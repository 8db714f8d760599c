/*
 * Declares callback signatures that pass back a checkbox state, a chosen Option, a Recommendations
 * object, or a text value with its observation ID.
 */
namespace Eldavel.Mobile.Shared.Models
{
    public delegate void getCheckBox(string tag, string text, string value, string rec, string rag, bool isChecked);
    public delegate void getOption(string tag, Option option);
    public delegate void getRecommendations(Recommendations recommendation);
    public delegate void getText(string value, int observationID, string RAGResult, string recommendation, int typeID);
}
