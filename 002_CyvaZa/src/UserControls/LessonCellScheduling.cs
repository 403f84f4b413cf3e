/*
 * Gives scheduling lesson cells their own type, adding nothing to LessonCell.
 */
namespace CyvaZa.UserControls
{
    public class LessonCellScheduling : LessonCell
    {
    }
}
