/*
 * Holds a table from NoteId to Note that is filled by a coroutine run on a MonoBehaviour supplied
 * by the caller. A nested Loader owns that coroutine together with the progress and completion
 * callbacks, and while it exists the bank counts as loading. Each distinct AudioClip is loaded
 * once and wrapped in one AudioData, however many items use it. The static LoadSoundBanks runs
 * several banks one after another and folds their progress into a single 0..1 value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELSAVAN.Stepp
{
    public class SoundBank : ScriptableObject
    {
        public SoundBankItem[] m_Items;
        
        /// <summary>
        /// Filled by LoadRoutine and emptied by Unload; null until the first load runs.
        /// </summary>
        private Dictionary<NoteId, Note> m_Bank;
        /// <summary>
        /// Keyed by AudioClip instance ID, so items sharing a clip share one AudioData.
        /// </summary>
        private Dictionary<int, AudioData> m_AudioClipsData;
        private Loader m_Loader;
        
        /// <summary>
        /// True only once a load has added at least one note and the loader has been dropped;
        /// Unload empties the table and makes it false again.
        /// </summary>
        public bool IsLoaded => m_Bank != null && m_Bank.Count > 0 && m_Loader == null;
        public bool IsLoading => m_Loader != null && m_Loader.IsLoading;
        
        public void Load(MonoBehaviour loader, Action completion = null)
        {
            Load(loader, null, completion);
        }

        public void Load(MonoBehaviour loader, Action<float> progressCallback, Action completion = null)
        {
            if (IsLoaded)
            {
                Debug.LogFormat("Soundbank '{0}' is already loaded.", name);
                return;
            }

            // A second caller during a running load gets its completion chained onto the running
            // one; its progress callback is ignored.
            if (m_Loader != null && m_Loader.IsLoading)
            {
                Debug.LogFormat("Loading already in progress for Soundbank '{0}'. Completion action will still be called when loading has finished.", name);
                m_Loader.m_Completion += completion;
                return;
            }
            
            m_Loader = new Loader(loader, LoadRoutine(), progressCallback, completion);
            m_Loader.Start();
        }

        private System.Collections.IEnumerator LoadRoutine()
        {
            if (m_Items == null || m_Items.Length == 0)
            {
                Debug.LogError("Cannot load sound bank. Sound bank has no items.");
            }
            else
            {
                m_Bank = new Dictionary<NoteId, Note>(m_Items.Length);
                m_AudioClipsData = new Dictionary<int, AudioData>();

                int index = 0;
                

                foreach (SoundBankItem item in m_Items)
                {
                    AudioClip audioClip = item.m_AudioClip;
                    AudioData audioClipData = null;
                    int audioClipId = audioClip.GetInstanceID();

                    if (!m_AudioClipsData.TryGetValue(audioClipId, out audioClipData))
                    {
                        audioClip.LoadAudioData();
                        
                        while (audioClip.loadState == AudioDataLoadState.Loading)
                        {
                            if (m_Loader.m_ProgressCallback != null)
                            {
                                // Progress counts finished items: with 5 items, waiting on the
                                // third (index 2) reports 2 / 4 = 0.5. It is reported only while a
                                // clip is still in the Loading state.
                                float progress01 = (float)index / (m_Items.Length - 1);
                                m_Loader.m_ProgressCallback(progress01);
                            }
                            yield return null;
                        }

                        if (audioClip.loadState == AudioDataLoadState.Failed)
                        {
                            Debug.LogError("Failed to load audio clip for note " + item.m_NoteId);
                        }

                        // The AudioData is built even after a failed load, so the note still
                        // enters the bank. The clip's own audio data is unloaded again right after
                        // this.
                        audioClipData = new AudioData(audioClip);
                        m_AudioClipsData.Add(audioClipId, audioClipData);
                        
                        audioClip.UnloadAudioData();
                    }
                    
                    // A serialized speed left at 0 is treated as normal speed 1.
                    float playbackSpeed = item.m_PlaybackSpeed != 0f ? item.m_PlaybackSpeed : 1f;
                    Note note = new Note(item.m_NoteId, audioClipData, playbackSpeed);
                    
                    // When two items share a NoteId, the first one wins and later ones are logged
                    // and skipped.
                    if (!m_Bank.ContainsKey(note.m_Identifier))
                    {
                        m_Bank.Add(note.m_Identifier, note);
                    }
                    else
                    {
                        Debug.LogErrorFormat("Soundbank {0} cannot have multiple items with the same NoteId ({1}). Skipped this item.", name, note.m_Identifier);
                    }

                    ++index;
                }
            }
            
            // The completion is taken before the loader is dropped, because clearing m_Loader is
            // what makes IsLoaded true and its fields are unreachable afterwards. A completion
            // that checks IsLoaded therefore sees a finished bank.
            Action completion = m_Loader.m_Completion;
            
            m_Loader = null;
            
            completion?.Invoke();
        }

        public void Unload()
        {
            // A load still in progress is cancelled and the unload carries on; a bank that is
            // neither loaded nor loading is left untouched.
            if (!IsLoaded)
            {
                if (m_Loader != null && m_Loader.IsLoading)
                {
                    Debug.LogFormat("Cancelling loading of sound bank '{0}' and unloading.", name);
                    // Stop loader
                    m_Loader.Stop();
                    m_Loader = null;
                }
                else
                {
                    Debug.LogFormat("Cannot unload sound bank '{0}'. Sound bank is not loaded.", name);
                    return;
                }
            }
                
            foreach (SoundBankItem soundBankItem in m_Items)
            {
                AudioClip audioClip = soundBankItem.m_AudioClip;

                // Only clips that still hold data are unloaded, which includes a clip caught
                // mid-load by a cancelled routine.
                if (audioClip.loadState != AudioDataLoadState.Unloaded)
                {
                    audioClip.UnloadAudioData();
                }
            }

            m_Bank.Clear();
            m_AudioClipsData.Clear();
        }
        
        public static void LoadSoundBanks(MonoBehaviour loader, Action completion = null, params SoundBank[] soundbanks)
        {
            LoadSoundBanks(loader, null, completion, soundbanks);
        }
        public static void LoadSoundBanks(MonoBehaviour loader, Action<float> progressCallback = null, Action completion = null, params SoundBank[] soundbanks)
        {
            var routine = LoadSoundBanksRoutine(loader, progressCallback, completion, soundbanks);
            loader.StartCoroutine(routine);
        }

        private static System.Collections.IEnumerator LoadSoundBanksRoutine(MonoBehaviour loader, Action<float> progressCallback = null, Action completion = null, params SoundBank[] soundBanks)
        {
            // Each bank gets an equal share of the progress: with 4 banks, the third at 0.5 of its
            // own load reports 0.25 * 2 + 0.25 * 0.5 = 0.625.
            float progress01PerSoundBank = 1f / soundBanks.Length;
            int index = 0;

            foreach (SoundBank soundBank in soundBanks)
            {
                // A bank that is already loading is not restarted; the loop only waits for it, and
                // its progress is not forwarded.
                if (!soundBank.IsLoading)
                {
                    soundBank.Load(loader, delegate (float progress01)
                    {
                        // The delegate reads index when it fires, which happens while this bank
                        // loads, so the value is this bank's position.
                        progressCallback?.Invoke((progress01PerSoundBank * index) + (progress01PerSoundBank * progress01));
                    }, null);
                }
                
                // The next bank starts only after this one reports IsLoaded.
                while (!soundBank.IsLoaded)
                {
                    yield return null;
                }

                index++;
            }
            
            completion?.Invoke();
        }

        public bool TryGetNote(NoteId noteId, out Note note)
        {
            return m_Bank.TryGetValue(noteId, out note);
        }
        
        private class Loader
        {
            private MonoBehaviour m_Driver;
            private System.Collections.IEnumerator m_Routine;

            public Action<float> m_ProgressCallback;
            public Action m_Completion;
            
            public Loader(MonoBehaviour driver, System.Collections.IEnumerator routine, Action<float> progressCallback, Action completion)
            {
                m_Driver = driver;
                m_Routine = routine;
                m_ProgressCallback = progressCallback;
                m_Completion = completion;
            }

            /// <summary>
            /// The routine is never cleared, so this stays true for the loader's whole life; the
            /// bank marks the end of loading by dropping the loader.
            /// </summary>
            public bool IsLoading => m_Routine != null;
            
            public void Start()
            {
                if (m_Driver == null)
                {
                    Debug.LogError("Cannot start loading - driver is null.");
                    return;
                }

                if (m_Routine == null)
                {
                    Debug.LogError("Cannot start loading - routine is null.");
                    return;
                }
                
                m_Driver.StartCoroutine(m_Routine);
            }

            public void Stop()
            {
                if (m_Driver == null)
                {
                    Debug.LogError("Cannot stop loading - driver is null.");
                    return;
                }

                if (m_Routine == null)
                {
                    Debug.LogError("Cannot stop loading - routine is null.");
                    return;
                }
                
                m_Driver.StopCoroutine(m_Routine);
            }
        }
    }
}
