/*
 * Shows m_OnContent or m_OffContent to match a toggle's state, starting in the off state at Start
 * whatever the toggle shows.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bird
{
	public class ToggleAssetSwitch : MonoBehaviour
	{
		public GameObject m_OnContent;
		public GameObject m_OffContent;

		public void Start()
		{
			RefreshToggleAssets( false );
		}

		public void OnTogglePressed( Toggle toggle )
		{
			RefreshToggleAssets( toggle.isOn );
		}

		void RefreshToggleAssets( bool isOn )
		{
			m_OnContent.SetActive( isOn );
			m_OffContent.SetActive( !isOn );
		}
	}
}
