/*
 * Stand-in for I2 Localization's Localize component: it holds a term and writes the term's
 * translation into the UILabel on its object (the term itself when it has none). A stand-in.
 */
using UnityEngine;

namespace I2.Loc
{
	public class Localize : MonoBehaviour
	{
		public string mTerm = string.Empty;

		public string Term
		{
			get { return mTerm; }
			set { SetTerm(value, null); }
		}

		public void SetTerm(string primary, string secondary)
		{
			if (primary != null)
			{
				mTerm = primary;
			}
			OnLocalize();
		}

		void Start()
		{
			OnLocalize();
		}

		void OnLocalize()
		{
			UILabel label = GetComponent<UILabel>();
			if (label == null || string.IsNullOrEmpty(mTerm))
			{
				return;
			}
			string translation;
			label.text = LocalizationManager.TryGetTermTranslation(mTerm, out translation, false) ? translation : mTerm;
		}
	}
}
