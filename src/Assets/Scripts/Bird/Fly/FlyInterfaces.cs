/*
 * Fly's shared types: a grid size, responders for musical grid input per pointer id with its note
 * and 0-to-1 grid position, a loop button's four states and its responder, note-on and note-off
 * capture events, and audio loop capture, playback and decay callbacks.
 */
using System;
using UnityEngine;

namespace Bird.Fly {
    /// <summary>
    /// Serializable lets Unity store and show the column and row counts as part of a component's
    /// fields in the inspector.
    /// </summary>
    [Serializable]
    public class GridData {
        public int m_NumberOfColumns;
        public int m_NumberOfRows;
    }

    public interface IMusicalGridResponder {
        void OnMusicalGridBeginInput(MusicalGrid grid, int pointerId, NoteIdentifier note, Vector2 gridPosition01, GridIndex gridIndex);
        void OnMusicalGridChangeNote(MusicalGrid grid, int pointerId, NoteIdentifier fromNote, NoteIdentifier toNote, Vector2 gridPosition01, GridIndex fromGridIndex, GridIndex toGridIndex);
        void OnMusicalGridEndInput(MusicalGrid grid, int pointerId, NoteIdentifier note, GridIndex gridIndex);
    }

    public enum UILoopButtonState {
        Empty,
        Primed,
        Capturing,
        Filled
    }

    public interface IUILoopButtonResponder {
        void OnLoopButtonPressed(UILoopButton loopButton);
        void OnEnterFilledState();
    }

    public enum AudioLoopCaptureEventType {
        NoteOn,
        NoteOff
    }

    public interface IAudioLoopControllerResponder {
        void au_OnAudioLoopCaptured();
        void OnAudioLoopPlaybackEvent(AudioLoopCaptureEvent capturedEvent);
    }

    public interface IAudioLoopDataSource {
        bool au_HasDecayed();
    }

    public interface IAudioLoopResponder {
        void au_OnCaptureReachedLoopDuration();
        void au_OnPlaybackLooped();
    }
}
