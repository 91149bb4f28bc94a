/*
 * Serves voice clips through static methods backed by the instance set in Awake, and every static
 * call returns null when no instance exists. Hups are random picks limited to one per 0.2 s.
 * Hellos are limited to one per 0.5 s and come from a no-repeat picker. Warps and spawns are
 * unlimited and come from their own no-repeat pickers.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishTalkManager : MonoBehaviour {
    /// <summary>
    /// Each Awake overwrites this, so the most recently awakened manager serves all calls.
    /// </summary>
    private static FishTalkManager instance;

    [SerializeField] private AudioClip[] hups;
    [SerializeField] private AudioClip[] hellos;
    [SerializeField] private AudioClip[] warps;
    [SerializeField] private AudioClip[] spawns;

    private float nextHupTime;
    private float nextHelloTime;

    private NoRepeatsRandomClip randomHellos;
    private NoRepeatsRandomClip randomWarps;
    private NoRepeatsRandomClip randomSpawns;

    public void Awake() {
        instance = this;
        randomHellos = new NoRepeatsRandomClip(hellos);
        randomWarps = new NoRepeatsRandomClip(warps);
        randomSpawns = new NoRepeatsRandomClip(spawns);
    }

    public static AudioClip ForceHupClip() {
        return instance ? instance._ForceHupClip() : null;
    }
    public static AudioClip HupClip() {
        return instance ? instance._HupClip() : null;
    }
    public static AudioClip HelloClip() {
        return instance ? instance._HelloClip() : null;
    }
    public static AudioClip WarpClip() {
        return instance ? instance._WarpClip() : null;
    }
    public static AudioClip SpawnClip() {
        return instance ? instance._SpawnClip() : null;
    }

    private AudioClip _ForceHupClip() {
        // Always returns a clip but still restarts the 0.2 s window, so a HupClip call soon after
        // returns null.
        nextHupTime = Time.time + 0.2f;
        return RandomClip(hups);
    }
    private AudioClip _HupClip() {
        // A hup at 1.0 s blocks further hups until time passes 1.2 s.
        if(Time.time > nextHupTime) {
            nextHupTime = Time.time + 0.2f;
            return RandomClip(hups);
        }
        return null;
    }
    private AudioClip _HelloClip() {
        if(Time.time > nextHelloTime) {
            nextHelloTime = Time.time + 0.5f;
            return randomHellos.RandomClip();
        }
        return null;
    }
    private AudioClip _WarpClip() {
        return randomWarps.RandomClip();
    }
    private AudioClip _SpawnClip() {
        return randomSpawns.RandomClip();
    }
    
    private AudioClip RandomClip(AudioClip[] aClips) {
        if(aClips == null ||aClips.Length == 0) {
            return null;
        } else {
            return aClips[Random.Range(0, aClips.Length)];
        }
    }

    /// <summary>
    /// Deals indices without replacement. With three clips, three calls return each clip once in
    /// random order, and the fourth call refills the list, so a clip can repeat only across a
    /// refill.
    /// </summary>
    private class NoRepeatsRandomClip {
        private List<int> unusedIndices;
        private AudioClip[] clips;

        //does not try to keep track of clips[index] over multiple resets
        public NoRepeatsRandomClip(AudioClip[] aClips) {
            clips = aClips;
            ResetIndices();
        }
        private void ResetIndices() {
            if(clips != null) {
                unusedIndices = new List<int>(clips.Length);
                for(int i = 0; i < clips.Length; ++i) {
                    unusedIndices.Add(i);
                }
            }
        }
        public AudioClip RandomClip() {
            // Checked first because unusedIndices is never built when clips is null.
            if(clips == null || clips.Length == 0) {
                return null;
            }
            if(unusedIndices.Count <= 0) {
                ResetIndices();
            }
            int index = Random.Range(0, unusedIndices.Count);
            int clipIndex = unusedIndices[index];
            unusedIndices.RemoveAt(index);
            return clips[clipIndex];
        }
    }
}
