/*
 * One serializable entry pairing a note id with its clip and speed.
 */
using System;
using UnityEngine;

namespace WELSAVAN.Stepp
{
    [Serializable]
    public class SoundBankItem
    {
        public NoteId m_NoteId;
        public AudioClip m_AudioClip;
        /// 0 plays at normal speed.
        public float m_PlaybackSpeed;
    }
}
