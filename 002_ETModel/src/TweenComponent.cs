/*
 * Derives from DOTween and adds no members of its own.
 */
using DG.Tweening;

namespace ETModel
{
    public class TweenComponent:DOTween
    {
        
        
    }
}
