/*
 * Cycles a button's icon through a sprite list on each press, starting from the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bird.Draw
{
    public class UIButtonIconSwitcher : MonoBehaviour
    {
        public Button m_Button;
        public Image m_Icon;
        public Sprite[] m_Icons;

        private int m_CurrentIconIndex;

        private void Awake()
        {
            m_Icon.sprite = m_Icons[0];
        }

        public void OnButtonPressed()
        {
            SwitchIcon();
        }

        private void SwitchIcon()
        {
            // The modulo wraps the index: with 3 icons it goes 0, 1, 2, 0.
            int nextIconIndex = (m_CurrentIconIndex + 1) % m_Icons.Length;
            Sprite nextSprite = m_Icons[nextIconIndex];
            m_Icon.sprite = nextSprite;
            m_CurrentIconIndex = nextIconIndex;
        }
    }
}
