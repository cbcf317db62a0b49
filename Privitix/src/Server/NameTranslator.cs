using System.Text;

namespace Garsatra.Server
{
	/// <summary>
	/// Makes picture titles fit for remote file names and links: Cyrillic letters become Latin ones
	/// and spaces become dashes.
	/// </summary>
	static class NameTranslator
	{
		private const string Cyrillic = "абвгдеёжзийклмнопрстуфхцчшщъыьэюя";
		private static readonly string[] Latin =
		{
			"a", "b", "v", "g", "d", "e", "yo", "zh", "z", "i", "y", "k", "l", "m", "n", "o", "p",
			"r", "s", "t", "u", "f", "kh", "ts", "ch", "sh", "shch", "", "y", "", "e", "yu", "ya"
		};

		/// <summary>
		/// "Снимок экрана" gives "Snimok ekrana"; other characters stay as they are.
		/// </summary>
		public static string Translit(string text)
		{
			var result = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				int index = Cyrillic.IndexOf(char.ToLowerInvariant(c));
				if (index < 0)
					result.Append(c);
				else if (char.IsUpper(c) && Latin[index].Length > 0)
					result.Append(char.ToUpperInvariant(Latin[index][0])).Append(Latin[index], 1, Latin[index].Length - 1);
				else
					result.Append(Latin[index]);
			}
			return result.ToString();
		}

		public static string ReplaceSpacesWithDashes(string text)
		{
			return text.Replace(' ', '-');
		}
	}
}
