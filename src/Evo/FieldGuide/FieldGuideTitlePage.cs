/*
 * Title page of the field guide; it adds no members to FieldGuidePages.
 */
namespace Evo.FieldGuide
{
    public sealed class FieldGuideTitlePage : FieldGuidePages
    {

    }
}
