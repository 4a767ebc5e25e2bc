// A stand-in for Unity's animation (Unity 3.x API), written for this project from what the game's
// scripts call: an Animation holds named AnimationStates over AnimationClips (a length and events; the
// host builds them, there are no asset files). State time advances by speed each frame, Once stops at
// its length, Loop and ClampForever keep counting, AnimationEvents call their function on the object
// when passed. No blending and no transform is animated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum AnimationBlendMode { Blend, Additive }

	public enum PlayMode { StopSameLayer, StopAll }

	public sealed class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public sealed class AnimationClip : Object
	{
		readonly float clipLength;
		internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();
		public WrapMode wrapMode = WrapMode.Default;

		public AnimationClip(string name, float length)
		{
			this.name = name;
			clipLength = length;
		}

		public float length { get { return clipLength; } }

		public void AddEvent(AnimationEvent evt)
		{
			eventList.Add(evt);
		}

		public AnimationEvent[] events { get { return eventList.ToArray(); } }
	}

	// Unity's bool for engine objects that are not Objects: true when there is one
	public class TrackedReference
	{
		public static implicit operator bool(TrackedReference r)
		{
			return !ReferenceEquals(r, null);
		}
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation owner;
		internal bool fresh;   // (re)started at time 0: an event at 0 fires at the next step
		AnimationClip stateClip;
		string stateName;

		public bool enabled;
		public float speed = 1;
		public float weight;
		public float time;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;

		public AnimationClip clip { get { return stateClip; } }
		public string name { get { return stateName; } set { stateName = value; } }
		public float length { get { return stateClip != null ? stateClip.length : 0; } }

		public float normalizedTime
		{
			get { return length > 0 ? time / length : 0; }
			set { time = value * length; }
		}

		// transforms are not animated: nothing to mix
		public void AddMixingTransform(Transform mix) { }

		internal AnimationState(Animation owner, string name, AnimationClip clip)
		{
			this.owner = owner;
			stateName = name;
			stateClip = clip;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		internal void SetClip(AnimationClip clip)
		{
			stateClip = clip;
			wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
		}

		internal AnimationState CopyFor(Animation newOwner)
		{
			AnimationState copy = (AnimationState)MemberwiseClone();
			copy.owner = newOwner;
			return copy;
		}

		internal void Start()
		{
			if (!enabled)
			{
				time = 0;
				fresh = true;
			}
			enabled = true;
			weight = 1;
		}

		internal void Halt()
		{
			enabled = false;
			time = 0;
			fresh = false;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		static readonly List<Animation> live = new List<Animation>();

		List<AnimationState> states = new List<AnimationState>();
		AnimationClip defaultClip;
		bool registered;
		public bool playAutomatically = true;

		public AnimationClip clip { get { return defaultClip; } set { defaultClip = value; } }

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.name == name) return s;
				return null;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) states.Add(new AnimationState(this, newName, clip));
			else s.SetClip(clip);
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states)
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		// the default clip
		public bool Play()
		{
			if (defaultClip == null) return false;
			AnimationState found = null;
			foreach (AnimationState s in states)
				if (ReferenceEquals(s.clip, defaultClip)) { found = s; break; }
			if (found == null) found = this[defaultClip.name];
			if (found == null)
			{
				AddClip(defaultClip, defaultClip.name);
				found = this[defaultClip.name];
			}
			return Play(found, PlayMode.StopSameLayer);
		}

		public bool Play(string animation)
		{
			return Play(this[animation], PlayMode.StopSameLayer);
		}

		// stops the others (of its layer, or all), starts it from 0 unless it is playing already
		bool Play(AnimationState state, PlayMode mode)
		{
			if (state == null) return false;
			foreach (AnimationState s in states)
				if (!ReferenceEquals(s, state) && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Halt();
			state.Start();
			return true;
		}

		// no blending: a cross-fade is a Play
		public void CrossFade(string animation)
		{
			Play(this[animation], PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Play(this[animation], PlayMode.StopSameLayer);
		}

		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			Play(this[animation], mode);
		}

		public void Stop()
		{
			foreach (AnimationState s in states) s.Halt();
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.Halt();
		}

		public void Rewind()
		{
			foreach (AnimationState s in states)
			{
				s.time = 0;
				s.fresh = s.enabled;
			}
		}

		// layers are not blended: nothing to sync
		public void SyncLayer(int layer) { }

		public IEnumerator GetEnumerator()
		{
			return states.ToArray().GetEnumerator();
		}

		internal override void OnWake()
		{
			if (!registered)
			{
				registered = true;
				live.Add(this);
			}
			if (playAutomatically && defaultClip != null) Play();
		}

		internal override void OnRemoved()
		{
			registered = false;
			live.Remove(this);
		}

		// a copy plays on its own: its states are new ones over the same clips
		internal override void OnCloned()
		{
			registered = false;
			List<AnimationState> copies = new List<AnimationState>();
			foreach (AnimationState s in states) copies.Add(s.CopyFor(this));
			states = copies;
		}

		// once a frame, after the physics: advances the playing states of the live animations
		internal static void Step(float dt)
		{
			if (dt <= 0) return;
			foreach (Animation a in live.ToArray())
			{
				if (a.destroyed || !a.enabled || a.owner == null || !a.owner.active || a.owner.isPrefab) continue;
				a.Advance(dt);
			}
		}

		void Advance(float dt)
		{
			foreach (AnimationState s in states.ToArray())
			{
				if (!s.enabled || destroyed) continue;
				float prev = s.time;
				float next = prev + dt * s.speed;
				float len = s.length;
				bool fresh = s.fresh;
				s.fresh = false;
				bool once = s.wrapMode == WrapMode.Default || s.wrapMode == WrapMode.Once;
				if (once && s.speed > 0 && next >= len)
				{
					// to the end, its events (one at the very end too), then stopped and rewound
					s.time = len;
					FireEvents(s, prev, len, fresh);
					if (s.enabled && s.time == len) s.Halt();
				}
				else if (once && s.speed < 0 && next <= 0)
				{
					s.Halt();
				}
				else
				{
					s.time = next;
					if (next > prev || (fresh && next == prev)) FireEvents(s, prev, next, fresh);
				}
			}
		}

		// calls the events of the state's clip whose time lies in (from, to] (also at from when fresh),
		// in each cycle for a looping state
		void FireEvents(AnimationState s, float from, float to, bool fresh)
		{
			AnimationClip c = s.clip;
			if (c == null || c.eventList.Count == 0) return;
			List<AnimationEvent> list = new List<AnimationEvent>(c.eventList);
			list.Sort((x, y) => x.time.CompareTo(y.time));
			float len = c.length;
			bool loops = s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong;
			long firstCycle = 0, lastCycle = 0;
			if (loops && len > 0)
			{
				firstCycle = (long)Math.Floor(from / len);
				lastCycle = (long)Math.Floor(to / len);
				if (lastCycle - firstCycle > 100) firstCycle = lastCycle - 100;
			}
			for (long k = firstCycle; k <= lastCycle; k++)
				foreach (AnimationEvent e in list)
				{
					float at = loops && len > 0 ? k * len + e.time : e.time;
					if ((at > from && at <= to) || (fresh && at == from))
					{
						if (destroyed || owner == null || string.IsNullOrEmpty(e.functionName)) return;
						owner.SendMessage(e.functionName, null);
					}
				}
		}
	}
}
