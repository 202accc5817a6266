/*
 * Declares an empty class in SyvaZa with no members.
 */
namespace SyvaZa
{
    public class ProtocolPlaceholder
    {
    }
}
