/*
 * Flies a batch of pooled UI images from one RectTransform to another using staggered DOTween
 * moves, and plays a sound as each image lands. Show marks the interface as animating and reuses
 * the first count images from animationImages. It queues one tween per image, each starting
 * animationInterval later than the one before. The last image's completion calls Stop, which kills
 * the recorded tweens, hides every image and clears the animating flag. Show returns the total
 * time until the final image lands, so callers can wait for it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimationResourceFlow : MonoBehaviour
{
    /// <summary>
    /// Pool of images; its length caps how many items one Show call can fly.
    /// </summary>
    public Image[] animationImages;

    public Ease animationEase = Ease.Linear;
    public float animationInitialDelay = 0.4f;
    public float animationMoveDuration = 0.2f;
    public float animationInterval = 0.07f;

    /// <summary>
    /// Created lazily in Show; Stop iterates it, so Stop expects Show to have run at least once.
    /// </summary>
    private List<Tweener> animationTweens;

    public float Show(Sprite sprite, RectTransform from, RectTransform to, int count = 10, float size = 60f, AudioClip clip = null, float volumeScale = 1f)
    {
        UserInterface.GetInstance().isAnimating = true;
                
        if (animationTweens == null)
        {
            animationTweens = new List<Tweener>();
        }
        
        // The first image starts after animationInitialDelay; each following image starts
        // animationInterval later.
        float delay = animationInitialDelay;
        // Requests beyond the pool size are clamped, e.g. count 10 with 6 pooled images flies 6.
        if (count > animationImages.Length)
        {
            count = animationImages.Length;
        }

        for (int i = 0; i < count; i++)
        {
            Image animationImage = animationImages[i];
            animationImage.sprite = sprite;
            // position is in world space, so from and to can sit under different parents.
            animationImage.rectTransform.position = from.position;
            animationImage.rectTransform.sizeDelta = new Vector2(size, size);

            Vector3 toPosition = to.position;

            Tweener t = animationImage.rectTransform.DOMove(toPosition, animationMoveDuration); 
            t.SetEase(animationEase);
            t.SetDelay(delay);

            // Images stay hidden until their delayed tween actually begins.
            t.OnStart(() =>
            {
                animationImage.gameObject.SetActive(true);
            });
            // Only the final tween calls Stop; the others just hide their image and play the clip.
            if (i < count - 1)
            {
                t.OnComplete(() =>
                {
                    animationImage.gameObject.SetActive(false);
                    Audio.PlayShotSound(clip, volumeScale);

                });
            }
            else
            {
                t.OnComplete(() =>
                {
                    animationImage.gameObject.SetActive(false);
                    Audio.PlayShotSound(clip, volumeScale);
                    Stop();
                });
            }
            animationTweens.Add(t);
                        
            delay += animationInterval;
        }

        // Removes the interval added after the last image. With the defaults and count 10, delay
        // ends at 0.4 + 10 × 0.07 = 1.1, so the result is 1.1 − 0.07 + 0.2 = 1.23 seconds.
        return delay - animationInterval + animationMoveDuration;
    }

    /// <summary>
    /// Hides all pooled images regardless of how many were used, and is also reached from the last
    /// tween's completion.
    /// </summary>
    public void Stop()
    {
        for (int i = 0; i < animationTweens.Count; i++)
        {
            if (animationTweens[i] != null)
            {
                animationTweens[i].Kill();
            }
        }
        animationTweens.Clear();

        for (int i = 0; i < animationImages.Length; i++)
        {
            animationImages[i].gameObject.SetActive(false);
        }
        UserInterface.GetInstance().isAnimating = false;
    }
}
