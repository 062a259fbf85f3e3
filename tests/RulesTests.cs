/*
 * Unit tests that call game code directly in the test process without running the host. They cover
 * card rank adjacency, the event class, listener handlers with a delay, the prefs mapper, and
 * tweens. Frames advances the engine by whole steps so that delays and tweens move forward in
 * time.
 */
using System.Collections.Generic;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using TweenPeaks.Tweens;
using Assets.Scripts;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules under the jobs, run on the stand-in engine of this test process.
    /// </summary>
    public class RulesTests
    {
        private static void Frames(float seconds)
        {
            // The loop runs while i is below seconds / Engine.FrameTime, so a time that is not a
            // whole number of frames rounds up to one more step.
            for (var i = 0; i < seconds / Engine.FrameTime; i++)
            {
                Engine.Step();
            }
        }

        [Fact]
        public void IsAdjacent_WrapsKingAndAce_AndHoldsOnlyForNeighbours()
        {
            // Adjacency wraps in both directions between King and Ace, but a rank is not adjacent
            // to itself or to a rank two away.
            Assert.True(CardRank.King.IsAdjacent(CardRank.Ace));
            Assert.True(CardRank.Ace.IsAdjacent(CardRank.King));
            Assert.True(CardRank.Five.IsAdjacent(CardRank.Six));
            Assert.False(CardRank.Five.IsAdjacent(CardRank.Five));
            Assert.False(CardRank.Ace.IsAdjacent(CardRank.Three));
        }

        [Fact]
        public void GameEvent_HandlersChangedDuringAPublish_AreSafe_AndAnIdDropsAllItsHandlers()
        {
            var gameEvent = new GameEvent<int>();
            var calls = new List<string>();
            // During the publish, handler 1 removes both id-2 handlers and adds an id-3 handler.
            // The result shows that removed handlers are skipped in that same publish, and the new
            // one first runs on the next publish.
            gameEvent.Subscribe(1, a => { calls.Add("first " + a); gameEvent.UnSubscribe(2); gameEvent.Subscribe(3, b => calls.Add("third " + b)); });
            gameEvent.Subscribe(2, a => calls.Add("second " + a));
            gameEvent.Subscribe(2, a => calls.Add("second again " + a));

            gameEvent.Publish(5);
            Assert.Equal(new[] { "first 5" }, calls);
            // Unsubscribing id 1 stops its handler, so the second publish reaches only the id-3
            // handler.
            gameEvent.UnSubscribe(1);
            gameEvent.Publish(6);
            Assert.Equal(new[] { "first 5", "third 6" }, calls);
        }

        [Fact]
        public void EventsListener_DelaysHandlers_AndDropsThemWhenDestroyed()
        {
            var gameEvent = new GameEvent();
            // Any Card component serves as the listener that owns the subscriptions.
            var listener = new GameObject("listener").AddComponent<Card>();
            var now = 0;
            var later = 0;
            listener.Subscribe(gameEvent, () => now++);
            listener.SubscribeWithDelay(gameEvent, () => later++, 0.5f);

            gameEvent.Publish();
            Assert.Equal(1, now);
            // 0.4 s is short of the 0.5 s delay; another 0.2 s passes it.
            Frames(0.4f);
            Assert.Equal(0, later);
            Frames(0.2f);
            Assert.Equal(1, later);

            // The step lets the destroy take effect. After it, a publish reaches none of the
            // listener's handlers.
            Object.Destroy(listener.gameObject);
            Engine.Step();
            gameEvent.Publish();
            Assert.Equal(1, now);
        }

        private class Entity
        {
            [PlayerPrefsEntityId]
            public string Id;

            [PlayerPrefsField]
            public int Saved { get; set; }

            [PlayerPrefsField]
            public float NeverSaved;

            [PlayerPrefsField]
            public string Name;
        }

        [Fact]
        public void PlayerPrefsMapper_BringsSavedValuesBack_KeepsDefaults_AndDeletes()
        {
            var id = System.Guid.NewGuid().ToString();
            PlayerPrefsMapper.Save(new Entity { Id = id, Saved = 7, Name = "seven" });
            // Removing the key leaves the float unsaved, so Load must keep the value already set
            // on the object.
            PlayerPrefs.DeleteKey("Entity." + id + ".NeverSaved");

            var loaded = new Entity { Id = id, NeverSaved = 2.5f };
            PlayerPrefsMapper.Load(loaded);
            Assert.Equal(7, loaded.Saved);
            Assert.Equal("seven", loaded.Name);
            Assert.Equal(2.5f, loaded.NeverSaved);
            Assert.Equal(7, PlayerPrefsMapper.Load<Entity>(id).Saved);

            Assert.True(PlayerPrefsMapper.Exists<Entity>(id));
            // After Delete, Exists turns false and a fresh load gives default values.
            PlayerPrefsMapper.Delete<Entity>(id);
            Assert.False(PlayerPrefsMapper.Exists<Entity>(id));
            Assert.Equal(0, PlayerPrefsMapper.Load<Entity>(id).Saved);
        }

        [Fact]
        public void Tweens_ReachTheirEndInTheirTime_CallBackOnce_AndStopWhenBroken()
        {
            var target = new GameObject("tween");
            var value = 0f;
            var finished = 0;
            ValueTween.Run(target, 0f, 10f, 0.5f, a => value = a).OnFinish(() => finished++);
            var moved = MoveToTween.Run(target, new Vector3(4, 0, 0), 0.5f);
            moved.OnFinish(() => finished++);

            Frames(0.3f);
            // At 0.3 s into a 0.5 s tween, the value must lie between its ends, within 3 to 9.
            Assert.InRange(value, 3f, 9f);
            Assert.True(moved.IsRunning());
            // At 0.7 s in all, both tweens have reached their end values and each finish callback
            // has run once.
            Frames(0.4f);
            Assert.Equal(10f, value);
            Assert.Equal(4f, target.transform.position.x);
            Assert.Equal(2, finished);

            var broken = ScaleTween.Run(target, 3, 0.5f);
            broken.OnFinish(() => finished++);
            Frames(0.1f);
            // Breaking every tween on the object partway leaves the scale short of 3, and its
            // finish callback never runs.
            target.BreakAll();
            Frames(0.6f);
            Assert.False(broken.IsRunning());
            Assert.InRange(target.transform.localScale.x, 1.01f, 2.9f);
            Assert.Equal(2, finished);
        }
    }
}
