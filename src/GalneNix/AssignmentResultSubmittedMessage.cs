/*
 * Declares an empty class with no members, so its instances carry no data at all.
 */
namespace GalneNix
{
    public class AssignmentResultSubmittedMessage
    {
    }
}
