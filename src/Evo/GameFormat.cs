/*
 * Declares four game formats: single-player, MP, scenario and sequence.
 */
namespace Evo
{
    public enum GameFormat
    {
        SinglePlayer,
        MP,
        Scenario,
        Sequence,
    }
}
