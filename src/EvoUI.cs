// CampaignInitialScreen imports Evo.UI, but none of the types it uses lives there yet, so the
// namespace is only declared.
namespace Evo.UI
{
}
