namespace Evo.PlaySpace
{
    /// <summary>
    /// Data waiting for the animations that will use it.
    /// </summary>
    public class AnimationDataQueue
    {
        public readonly MiscellaneousAnimationData MiscellaneousData = new MiscellaneousAnimationData();
    }
}
