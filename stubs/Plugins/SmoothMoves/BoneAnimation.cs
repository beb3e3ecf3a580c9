// Stands in for SmoothMoves' BoneAnimation (2D bone animation): plays named clips for their length (a looping clip until another is played), one after another, and raises their user triggers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public delegate void UserTriggerDelegate(UserTriggerEvent triggerEvent);

    public class BoneAnimation : MonoBehaviour
    {
        const float DEFAULT_CLIP_LENGTH = 1f;
        const float FRAME_RATE = 30f;

        // The clip data that the animation asset would hold: lengths and user triggers by clip name.
        static readonly Dictionary<string, float> sClipLengths = new Dictionary<string, float>();
        static readonly HashSet<string> sLoopClips = new HashSet<string>();
        static readonly Dictionary<string, List<KeyValuePair<float, string>>> sClipTriggers = new Dictionary<string, List<KeyValuePair<float, string>>>();

        readonly Queue<string> mQueue = new Queue<string>();
        readonly List<UserTriggerDelegate> mTriggerDelegates = new List<UserTriggerDelegate>();
        string mClip = "";
        float mClipTime;
        bool mPlaying;
        Color mMeshColor = new Color(1f, 1f, 1f, 1f);

        public static void SetClipLength(string clipName, float length, bool loop = false)
        {
            sClipLengths[clipName] = length;
            if (loop) sLoopClips.Add(clipName);
            else sLoopClips.Remove(clipName);
        }

        public static void AddUserTrigger(string clipName, float time, string tag)
        {
            List<KeyValuePair<float, string>> list;
            if (!sClipTriggers.TryGetValue(clipName, out list))
                sClipTriggers[clipName] = list = new List<KeyValuePair<float, string>>();
            list.Add(new KeyValuePair<float, string>(time, tag));
        }

        /// <summary>
        /// A clip whose length was never set lasts one second in this stub, whereas SmoothMoves
        /// takes each clip's length from the animation data.
        /// </summary>
        static float ClipLength(string clipName)
        {
            float length;
            return sClipLengths.TryGetValue(clipName, out length) ? length : DEFAULT_CLIP_LENGTH;
        }

        public bool isPlaying
        {
            get { return mPlaying; }
        }

        public void Play()
        {
            Play(mClip);
        }

        public void Play(string clipName)
        {
            mQueue.Clear();
            StartClip(clipName);
        }

        public void PlayQueued(string clipName)
        {
            if (mPlaying) mQueue.Enqueue(clipName);
            else StartClip(clipName);
        }

        void StartClip(string clipName)
        {
            mClip = clipName ?? "";
            mClipTime = 0f;
            mPlaying = true;
            FireTriggers(-1f, 0f);
        }

        void Update()
        {
            if (!mPlaying) return;
            float before = mClipTime;
            mClipTime += Time.deltaTime;
            float length = ClipLength(mClip);
            FireTriggers(before, Math.Min(mClipTime, length));
            if (mClipTime < length) return;
            if (mQueue.Count > 0) StartClip(mQueue.Dequeue());
            else if (sLoopClips.Contains(mClip)) { mClipTime -= length; FireTriggers(-1f, mClipTime); }
            else mPlaying = false;
        }

        // Raises the clip's triggers whose time lies in (after, upTo].
        void FireTriggers(float after, float upTo)
        {
            List<KeyValuePair<float, string>> list;
            if (!sClipTriggers.TryGetValue(mClip, out list)) return;
            string clip = mClip;
            foreach (KeyValuePair<float, string> trigger in list.ToArray())
            {
                if (trigger.Key > after && trigger.Key <= upTo) Raise(trigger.Value);
                if (mClip != clip) return;
            }
        }

        void Raise(string tag)
        {
            foreach (UserTriggerDelegate callback in mTriggerDelegates.ToArray())
                callback(new UserTriggerEvent(tag));
        }

        public void ForceAnimationEvent(string clipName, int frame)
        {
            List<KeyValuePair<float, string>> list;
            if (!sClipTriggers.TryGetValue(clipName, out list)) return;
            float time = frame / FRAME_RATE;
            foreach (KeyValuePair<float, string> trigger in list.ToArray())
                if (Math.Abs(trigger.Key - time) < 0.5f / FRAME_RATE) Raise(trigger.Value);
        }

        public void RegisterUserTriggerDelegate(UserTriggerDelegate callback)
        {
            mTriggerDelegates.Add(callback);
        }

        public void RemoveAllUserTriggerDelegate()
        {
            mTriggerDelegates.Clear();
        }

        /// <summary>
        /// This stub only keeps the colour, whereas SmoothMoves tints the animation's mesh with it.
        /// </summary>
        public void SetMeshColor(Color color)
        {
            mMeshColor = color;
        }

        public void RestoreOriginalMaterials()
        {
            mMeshColor = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// This stub swaps no textures, so this does nothing, whereas SmoothMoves puts back the
        /// textures that were replaced.
        /// </summary>
        public void RestoreTextures()
        {
        }

        // Bones are children of the animated object; a bone the prefab did not hold is made on first use.
        public Transform GetBoneTransform(string boneName)
        {
            Transform bone = FindDeep(transform, boneName);
            if (bone != null) return bone;
            GameObject go = new GameObject(boneName);
            go.transform.parent = transform;
            return go.transform;
        }

        static Transform FindDeep(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == name) return child;
                Transform found = FindDeep(child, name);
                if (found != null) return found;
            }
            return null;
        }
    }

    public class UserTriggerEvent
    {
        public string tag;

        public UserTriggerEvent(string tag)
        {
            this.tag = tag;
        }
    }
}
