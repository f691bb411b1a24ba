using Bird.Menu;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

namespace Bird
{
    public class Localization : MonoBehaviour
    {
        public static string CurrentSupportedLanguageIdentifier()
        {
            string identifer = "en";

            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                {
                    identifer = "zh-Hans";
                    break;
                }

                case SystemLanguage.Japanese:
                {
                    identifer = "jp";
                    break;
                }
            }

            return identifer;
        }
    }

    public class LocalizedImage : MonoBehaviour
    {
        public Image m_Image;
        public string m_SpriteName;

        void Awake()
        {
            string path = string.Format("{0}@{1}", m_SpriteName, Localization.CurrentSupportedLanguageIdentifier());
            Sprite sprite = Resources.Load<Sprite>(path);
            m_Image.sprite = sprite;
        }
    }
}
