using System;

namespace ArabicLib 
{
	/// <summary>
	/// Класс, содержащий определения алгоритмов преобразования символов.
	/// В том числе - перевернутых (симметричных) символов и скобок.
	/// </summary>
	public sealed class Processor 
	{
		/// <summary>
		/// Created on first access to Instance. Processor keeps no other state, so every caller
		/// shares this one object.
		/// </summary>
		private static Processor instance = null;
		public static Processor Instance 
		{
			get 
			{ 
				if (instance == null) 
					instance = new Processor();
				return instance;
			}
		}
		
		/// <summary>
		/// Обратный символ для перевернутой строки
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public char MirrorSymbol(char ch) 
		{ 
			// Swaps each bracket or quote with its partner so that it still faces the right way
			// after the callers reverse the line. Any other character is returned unchanged.
			switch (ch)
			{
				case '(':
					return ')';
				case ')':
					return '(';
				case '[':
					return ']';
				case ']':
					return '[';
				case '<':
					return '>';
				case '>':
					return '<';
				case '{':
					return '}';
				case '}':
					return '{';
				case '«':
					return '»';
				case '»':
					return '«';
			}
				
			return ch;
		}

		/// <summary>
		/// Отразить названные символы в массиве
		/// </summary>
		/// <param name="text"></param>
		public void MirrorSymbols(char[] text)
		{
			for (int i = 0; i < text.Length; i++)
				text[i] = MirrorSymbol(text[i]);
		}

		/// <summary>
		/// Является ли символ буквой или цифрой
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public bool IsAlphaNumeric(char ch) 
		{ 
			return ch >= 'A' && ch <= 'Z' || ch >= 'a' && ch <= 'z' || ch >= '0' && ch <= '9';
		}
		/// <summary>
		/// Является ли символ цифрой
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public bool IsNumeric(char ch) 
		{ 
			return ch >= '0' && ch <= '9';
		}
		/// <summary>
		/// Является ли символ служебным (скобки, пунктуация и пр.)
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public bool IsSymbol(char ch) 
		{ 
			return ch >= ' ' && ch < '0' || ch > '9' && ch < 'A' || ch > 'Z' 
				&& ch < 'a' || ch > 'z' && ch <= 191 || ch == 8211;
		}
		/// <summary>
		/// Является ли символ символом арабского алфавита
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		public bool IsArabicChar(char ch) 
		{ 
			return ch >= 0x600 && ch <= 0x6ff ||
				ch >= 0x750 && ch <= 0x77f || 
				ch >= 0xfb50 && ch <= 0xfdff ||
				ch >= 0xfe70 && ch <= 0xfeff;
		}

		/// <summary>
		/// Reorders one line so that the callers' final Array.Reverse leaves non-Arabic runs in
		/// reading order. Arabic letters and symbols are copied one by one, with symbols mirrored.
		/// Each run of other characters is written backwards, so "ab12" becomes "21ba" here and
		/// reads "ab12" after the reverse. Every input char is written exactly once, so the result
		/// has the same length.
		/// </summary>
		private char[] ProcessLine(char[] data, int offset, int length)
		{
			char[] newText = new char[length];
			int count = 0;
			for (int i = offset; i < offset + length; i++)
			{
				char ch = data[i];
				bool isArabic = IsArabicChar(ch);
				if (IsSymbol(ch) || isArabic)
				{
					newText[count++] = MirrorSymbol(ch);
				}
				else
				{
					//  Группируем цифры и не-арабские символы
					int last = offset + length - 1;
					// A run that starts with a digit ends at the first non-digit. A '.', ':' or
					// '/' between two digits stays inside the run, so "12.5" and "10:30" keep
					// their order.
					bool isNumeric = IsNumeric(ch);
					for (int j = i; j < offset + length; j++)
					{
						ch = data[j];
						bool inNumber = (ch == '.' || ch == ':' || ch == '/') && j > i && IsNumeric(data[j-1]) &&
							j + 1 < offset + length && IsNumeric(data[j+1]);
						if (isNumeric && !IsNumeric(ch) && !inNumber)
							break;
						// Spaces and symbols never extend last, so trailing spaces and punctuation
						// are left to the outer loop and mirrored there. The pass with j == i
						// always sets last, so last >= i and i always moves forward.
						if (ch != ' ') 
						{
							// Stop at a non-digit that follows a digit outside a number separator,
							// or at an Arabic letter.
							if (!IsNumeric(ch) && !inNumber && j > i && IsNumeric(data[j-1]) || 
								!IsSymbol(ch) && !IsNumeric(ch) && IsArabicChar(ch) != isArabic)
								break;
							if (!IsSymbol(ch))
								last = j;
						}
					}
					for (int j = last; j >= i; j--)
						newText[count++] = data[j];
					// The loop's i++ resumes at last + 1.
					i = last;
				}
			}
			return newText;
		}
		
		public string ProcessText(string text) 
		{
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			
			// CRLF and lone CR both become LF before splitting, and the lines are always joined
			// back with CRLF.
			text = text.Replace("\r\n", "\n");
			text = text.Replace("\r", "\n");
			string[] lines = text.Split('\n');
			
			for (int k=0; k < lines.Length; k++) {
				string shaped = Shaper.Instance.Shape(lines[k]);

				char[] data = shaped.ToCharArray();

				// Shaping works on logical order, so it must run before the line is reordered and
				// reversed.
				data = ProcessLine(data, 0, data.Length);
											
				Array.Reverse(data);
								
				lines[k] = new string(data);				
			}
			
			return string.Join("\r\n", lines);
		}
		
		public string RestoreText(string text) 
		{
			if (string.IsNullOrEmpty(text))
				return string.Empty;
			
			text = text.Replace("\r\n", "\n");
			text = text.Replace("\r", "\n");
			string[] lines = text.Split('\n');

			for (int k=0; k < lines.Length; k++) {
				// Deshape sees the stored, reversed order; the line is turned back only
				// afterwards.
				string unshaped = Shaper.Instance.Deshape(lines[k]);

				char[] data = unshaped.ToCharArray();
				
				data = ProcessLine(data, 0, data.Length);

				Array.Reverse(data);

				lines[k] = new string(data);
			}
			
			return string.Join("\r\n", lines);
		}
	}
}
