/*
 * Picks a language code from the system language and, at Awake, uses it to load a per-language
 * variant of a named sprite from Resources.
 */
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
            // Any system language not matched below keeps this default.
            string identifier = "en";

            switch (Application.systemLanguage)
            {
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.Chinese:
                {
                    identifier = "zh-Hans";
                    break;
                }

                case SystemLanguage.Japanese:
                {
                    identifier = "jp";
                    break;
                }
            }

            return identifier;
        }
    }

    public class LocalizedImage : MonoBehaviour
    {
        public Image m_Image;
        public string m_SpriteName;

        void Awake()
        {
            // A sprite name "Title" on a Japanese system loads "Title@jp"; if Resources holds no
            // such sprite, Load returns null and the image is left without a sprite.
            string path = string.Format("{0}@{1}", m_SpriteName, Localization.CurrentSupportedLanguageIdentifier());
            Sprite sprite = Resources.Load<Sprite>(path);
            m_Image.sprite = sprite;
        }
    }
}
