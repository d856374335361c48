using System.Windows.Forms;

using Microsoft.Win32;

using ZenriVel.DotNetShared;

namespace ZenriVel.PixelEditor
{
	/// <summary>
	/// The effect generator; here only its saved favourites, each a registry string value whose
	/// name is the favourite's and whose data is its effect string.
	/// </summary>
	public class FormEffectGenerator : Form
	{
		public string GetFavName(string effectString)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(LORRegistry.SEEffectFavoritesKeyName()))
			{
				if (key != null)
				{
					foreach (string name in key.GetValueNames())
					{
						if (key.GetValue(name) as string == effectString)
						{
							return name;
						}
					}
				}
			}
			return null;
		}
	}
}
