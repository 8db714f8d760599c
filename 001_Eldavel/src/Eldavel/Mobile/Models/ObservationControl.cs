/*
 * Numbers the kinds of input control an observation can use, starting at 1: lists, booleans, text,
 * integers, dates, times and their ranges.
 */
namespace Eldavel.Mobile.Models
{
    public enum ObservationControl
    {
        ListID = 1,
        MultiSelectID = 2,
        BooleanID = 3,
        TextID = 4,
        IntegerID = 5,
        NumericRangeID = 6,
        DateID = 7,
        DateTimeID = 8,
        TimeID = 9,
        DateRangeID = 10,
        TimeRangeID = 11,
        DateTimeRangeID = 12,
        RadioListID = 13,
    }
}
