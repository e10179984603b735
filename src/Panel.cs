/*
 * Gives panels a base MonoBehaviour whose Awake calls an overridable Init, plus an UpdatePanel
 * that does nothing unless overridden. CavePanel.Info carries a single index.
 */
using UnityEngine;

namespace jewelmatchking
{
    // Order of WordEffect.WORDS.
    public enum WORD_TYPE { GOOD, GREAT, FANTASTIC, PERFECT, AWESOME, CRAZY, SHUFFLE, BONUS }

    public class Panel : MonoBehaviour
    {
        void Awake()
        {
            Init();
        }

        protected virtual void Init()
        {
        }

        public virtual void UpdatePanel(object info)
        {
        }
    }

    public static class CavePanel
    {
        public class Info
        {
            public int Index;
        }
    }
}
