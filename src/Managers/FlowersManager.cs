/*
 * Keeps the unlock state of every flower, grows a random flower sprite where a play-in-a-row combo
 * ended, and plays the reward-flower unlock animation after a level is won. Awake subscribes to
 * combo events and loads the saved unlock flags. Clear and AddStoredFlowers rebuild the flower
 * sprites when a level is set up. After a win, GameFlowManager calls ShouldUnlockFlower and then
 * ShowUnlockFlowerCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers
{
    public class FlowersManager : ManagerBase
	{
	    public AudioManager AudioManager;
        public Transform FlowerSpritesRoot;
        public SpriteRenderer FlowerSpritePrefab;

        [Header("Flower Unlock Effect")]
	    public LevelView LevelView;
	    public SoundEffect NewFlowerUnlocked;
	    public float AppearTime;
	    public float DelayAfterAppear;

	    /// <summary>
	    /// These properties read LevelView.Layout each time they are used, so they follow whatever
	    /// layout LevelView currently holds.
	    /// </summary>
	    private GameObject UnlockedFlowerRoot
        {
            get { return LevelView.Layout.UnlockedFlowerRoot.gameObject; }
        }

        private Image UnlockedFlowerImage
        {
            get { return LevelView.Layout.UnlockedFlowerImage; }
        }

        private Text FlowerUnlockedText
        {
            get { return LevelView.Layout.FlowerUnlockedText; }
        }

        public void Awake()
        {
            MetagameEvents.PlayInARowComboFinished.Subscribe(this, OnComboFinished);
            Initialize();
        }

        private void Initialize()
        {
            var flowers = Static.Flowers;
            // Defaults are set before loading, so stored values override them. A flower with no
            // stored value keeps the state given by IsLockedOnStart.
            flowers.ForEach(a => a.IsUnlocked = !a.IsLockedOnStart);
            PlayerPrefsMapper.Load(flowers);
            Debug.Log(string.Format("Total flowers: {0}, unlocked: {1}.", flowers.Length, flowers.Count(a => a.IsUnlocked)));
        }

        public void Clear()
        {
            UnlockedFlowerRoot.SetActive(false);

            // This collects every SpriteRenderer under the root, including the root itself if it
            // has one. Destroy takes effect at the end of the frame.
            var spawnedFlowers = FlowerSpritesRoot.GetComponentsInChildren<SpriteRenderer>();

            foreach (var spawnedFlower in spawnedFlowers)
            {
                Destroy(spawnedFlower.gameObject);
            }
        }

        public void AddStoredFlowers(List<FlowerPosition> flowerPositions)
        {
            flowerPositions.ForEach(a => ShowFlower(a.Flower, a.X, a.Y));
        }

        private void OnComboFinished(PlayInARowComboFinishedEventArgs args)
        {
            // The chosen flower is drawn at the last played card position and also recorded in
            // LevelState, so AddStoredFlowers can place it again when the level is resumed.
            var flower = GetRandomComboFlower(args.InARowAmount);
            var x = args.LastPlayedCardPosition.x;
            var y = args.LastPlayedCardPosition.y;

            ShowFlower(flower, x, y);
            LevelState.AddFlower(flower, x, y);
            MetagameEvents.FlowerGrown.Publish(flower);
        }

	    private void ShowFlower(Flower flower, float x, float y)
	    {
	        var sprite = Instantiate(FlowerSpritePrefab);
	        sprite.sprite = flower.Image;
	        sprite.transform.SetParent(FlowerSpritesRoot);
	        sprite.transform.SetLocalXY(x, y);
	    }

	    private Flower GetRandomComboFlower(int comboNumber)
        {
            // Both bounds are inclusive. For example, a combo of 3 matches an unlocked flower
            // whose range is 2 to 5 and also one whose range is 3 to 3.
            var flowers = Static.Flowers
                .Where(a => a.IsUnlocked && comboNumber >= a.AppearComboMin && comboNumber <= a.AppearComboMax)
                .ToArray();

            var res = RandomUtil.NextItem(flowers);
            return res;
	    }

	    public bool ShouldUnlockFlower(LevelStructure levelStructure)
	    {
	        // True only when the level has a reward flower and that flower is still locked. A
	        // second win of the same level shows no unlock.
	        return levelStructure.RewardFlower != null && !levelStructure.RewardFlower.IsUnlocked;
	    }

	    public IEnumerator ShowUnlockFlowerCoroutine(LevelStructure levelStructure)
	    {
	        var flower = levelStructure.RewardFlower;
	        // The unlock is saved before any waiting, so it persists even if the animation below
	        // is interrupted.
	        flower.IsUnlocked = true;
	        PlayerPrefsMapper.Save(flower);

	        yield return AudioManager.WaitForSFXFinish();

            NewFlowerUnlocked.Play();

		    UnlockedFlowerRoot.SetActive(true);

            // The caption grows from size 0 to its original font size over AppearTime. This tween
            // is not awaited and runs alongside the image fill.
            var fontSize = FlowerUnlockedText.fontSize;
		    FlowerUnlockedText.fontSize = 0;
	        FlowerUnlockedText.text = string.Format("{0}: {1}", Loc.GotNewFlower, Loc.GetFlowerName(flower));
	        TweenPeaks.Tweens.ValueTween.Run(FlowerUnlockedText.gameObject, 0, fontSize, AppearTime, v => FlowerUnlockedText.fontSize = v);

	        UnlockedFlowerImage.transform.SetScale(levelStructure.RewardFlower.ScaleForUnlockedImage);
	        UnlockedFlowerImage.sprite = levelStructure.RewardFlower.Image;
		    UnlockedFlowerImage.fillAmount = 0;
		    // The coroutine waits only for this fill tween from 0 to 1, then waits
		    // DelayAfterAppear before returning to its caller.
		    yield return TweenPeaks.Tweens.ValueTween.Run<float>(gameObject, 0, 1, AppearTime, v =>
		    {
		        UnlockedFlowerImage.fillAmount = v;
		    }).WaitForFinish();

		    yield return new WaitForSeconds(DelayAfterAppear);
		}
	}
}
