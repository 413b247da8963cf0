using System;

namespace ArabicLib 
{
	/// <summary>
	/// A class that contains methods for shaping and deshaping arabic characters.
	/// Shaping - it changes a forms of arabic characters (from initial to final,
	/// and to median). Deshaping - it's only for restoring a document.
	/// </summary>
	public sealed class Shaper 
	{
		// constants defined the character shaping context
		private const char ZWNBSP = '\uFEFF'; // ZeroWidth no break space
		/// <summary>
		/// Shape inserts this after an alef that is followed by lam. Deshape drops every ZWSP,
		/// including ones already present in the input.
		/// </summary>
		private const char ZWSP = '\u200B'; //ZeroWidth space
		/// <summary>
		/// These values are also offsets from a letter's isolated form in SHAPE_MAP to its other
		/// forms.
		/// </summary>
		private const int ISOLATED=0;
        private const int FINAL=1;
        private const int INITIAL=2;
        private const int MEDIAL=3;

        // flags indicating the linking type for characters
       // they could be NONE, BEFORE, DUAL and CAUSING
        private const byte NONE=0;
        /// <summary>
        /// BEFORE joins only to the preceding letter and DUAL to both sides. CAUSING joins both
        /// ways but is itself left unshaped.
        /// </summary>
        private const byte BEFORE=1;
        private const byte DUAL=2;
        private const byte CAUSING=3;
		
		private static Shaper instance = null;
		public static Shaper Instance 
		{
			get { 
				if (instance == null) 
					instance = new Shaper();
				return instance;
			}
		}
				
		// The CHAR_LINK_TYPE array define how a character can link
		// to the one before it:dual (links) or before (do not link),
        // it also defines if the char is a causing char: lam alef case

		private byte[] CHAR_LINK_TYPE =
            {
                NONE,     // '\u0621'
                BEFORE,   // '\u0622'
                BEFORE,   // '\u0623'
                BEFORE,   // '\u0624'
                BEFORE,   // '\u0625'
                DUAL,     // '\u0626'
                BEFORE,   // '\u0627'
                DUAL,     // '\u0628'
                BEFORE,   // '\u0629'
                DUAL,     // '\u062a'
                DUAL,     // '\u062b'
                DUAL,     // '\u062c'
                DUAL,     // '\u062d'
                DUAL,     // '\u062e'
                BEFORE,   // '\u062f'
                BEFORE,   // '\u0630'
                BEFORE,   // '\u0631'
                BEFORE,   // '\u0632'
                DUAL,     // '\u0633'
                DUAL,     // '\u0634'
                DUAL,     // '\u0635'
                DUAL,     // '\u0636'
                DUAL,     // '\u0637'
                DUAL,     // '\u0638'
                DUAL,     // '\u0639'
                DUAL,     // '\u063a'
                NONE,     // '\u063B'
                NONE,     // '\u063C'
                NONE,     // '\u063D'
                NONE,     // '\u063E'
                NONE,     // '\u063F'
                CAUSING,  // '\u0640'
                DUAL,     // '\u0641'
                DUAL,     // '\u0642'
                DUAL,     // '\u0643'
                DUAL,     // '\u0644'
                DUAL,     // '\u0645'
                DUAL,     // '\u0646'
                DUAL,     // '\u0647'
                BEFORE,   // '\u0648'
                DUAL,     // '\u0649'
                DUAL      // '\u064a'
            };
		
		// The SHAPE_MAP_RANGE arrays defines a range of character to shape (from and to specified char)
		// The SHAPE_MAP arrays defines a table for shaping, it indicates four forms of each character: 
		// isolated, final, initial and median
		private char[] SHAPE_MAP_RANGE = 
							{
								'\u0621',  // from
								'\u064a',  // to
							};

		private char[] SHAPE_MAP =
							{
								'\ufe80',  // HAMZA
								'\ufe81',  // ALEF with MADDA
								'\ufe83',  // ALEF with HAMZA above
								'\ufe85',  // WAW with HAMZA
								'\ufe87',  // ALEF with HAMZA below
								'\ufe89',  // YEH with HAMZA
								'\ufe8d',  // ALEF
								'\ufe8f',  // BEH
								'\ufe93',  // TEH MARBUTA
								'\ufe95',  // TEH
								'\ufe99',  // THEH
								'\ufe9d',  // JEEM
								'\ufea1',  // HAH
								'\ufea5',  // KHAH
								'\ufea9',  // DAL
								'\ufeab',  // THAL
								'\ufead',  // REH
								'\ufeaf',  // ZAIN
								'\ufeb1',  // SEEN
								'\ufeb5',  // SHEEN
								'\ufeb9',  // SAD
								'\ufebd',  // DAD
								'\ufec1',  // TAH
								'\ufec5',  // ZAH
								'\ufec9',  // AIN
								'\ufecd',  // GHAIN
								'\u063b', 
								'\u063c', 
								'\u063d', 
								'\u063e', 
								'\u063f', 
								'\u0640',  // TATWEEL
								'\ufed1',  // FEH
								'\ufed5',  // QAF
								'\ufed9',  // KAF
								'\ufedd',  // LAM
								'\ufee1',  // MEEM
								'\ufee5',  // NOON
								'\ufee9',  // HEH
								'\ufeed',  // WAW
								'\ufeef',  // ALEF MAKSURA
								'\ufef1',  // YEH
							};
				
		private char[] DESHAPE_MAP_RANGE =
									{
										'\ufe80',  // from
										'\ufef4'   // to
									};

		private char[] DESHAPE_MAP =
									{
										'\u0621',  // HAMZA
										'\u0622',
										'\u0622',
										'\u0623', 
										'\u0623', 
										'\u0624', 
										'\u0624', 
										'\u0625', 
										'\u0625', 
										'\u0626', 
										'\u0626', 
										'\u0626', 
										'\u0626', 
										'\u0627', 
										'\u0627', 
										'\u0628', 
										'\u0628', 
										'\u0628', 
										'\u0628', 
										'\u0629', 
										'\u0629', 
										'\u062A', 
										'\u062A', 
										'\u062A', 
										'\u062A', 
										'\u062B', 
										'\u062B', 
										'\u062B', 
										'\u062B', 
										'\u062C', 
										'\u062C', 
										'\u062C', 
										'\u062C', 
										'\u062D', 
										'\u062D', 
										'\u062D', 
										'\u062D', 
										'\u062E', 
										'\u062E', 
										'\u062E', 
										'\u062E', 
										'\u062F', 
										'\u062F', 
										'\u0630', 
										'\u0630', 
										'\u0631', 
										'\u0631', 
										'\u0632', 
										'\u0632', 
										'\u0633', 
										'\u0633', 
										'\u0633', 
										'\u0633', 
										'\u0634', 
										'\u0634', 
										'\u0634', 
										'\u0634', 
										'\u0635', 
										'\u0635', 
										'\u0635', 
										'\u0635', 
										'\u0636', 
										'\u0636', 
										'\u0636', 
										'\u0636', 
										'\u0637', 
										'\u0637', 
										'\u0637', 
										'\u0637', 
										'\u0638', 
										'\u0638', 
										'\u0638', 
										'\u0638', 
										'\u0639', 
										'\u0639', 
										'\u0639', 
										'\u0639', 
										'\u063A', 
										'\u063A', 
										'\u063A', 
										'\u063A', 
										'\u0641', 
										'\u0641', 
										'\u0641', 
										'\u0641', 
										'\u0642', 
										'\u0642', 
										'\u0642', 
										'\u0642', 
										'\u0643', 
										'\u0643', 
										'\u0643', 
										'\u0643', 
										'\u0644', 
										'\u0644', 
										'\u0644', 
										'\u0644', 
										'\u0645', 
										'\u0645', 
										'\u0645', 
										'\u0645', 
										'\u0646', 
										'\u0646', 
										'\u0646', 
										'\u0646', 
										'\u0647', 
										'\u0647', 
										'\u0647', 
										'\u0647', 
										'\u0648', 
										'\u0648', 
										'\u0649', 
										'\u0649', 
										'\u064A', 
										'\u064A', 
										'\u064A', 
										'\u064A', 
									};
			
		// LAMALEF_RANGE defines a range of combined lam and alef: 
		// default, isolated, initial 
		private char[] LAMALEF_SHAPE_MAP_RANGE = 
		{
			'\u0622',  // from
			'\u0627'   // to
		};
		private char[] LAMALEF_SHAPE_MAP =
		{
			'\ufef5', 
			'\ufef7', 
			'\u0624', 
			'\ufef9', 
			'\u0626', 
			'\ufefb', 
		};

		private char[] LAMALEF_DESHAPE_MAP_RANGE =
		{
			'\ufef5',  // from
			'\ufefc'   // to
		};

		private char[] LAMALEF_DESHAPE_MAP =
		{
	        '\u0622','\u0622', // Alef with Madda
			'\u0623', '\u0623', // Alef with Hamza above
			'\u0625', '\u0625', // Alef with Hamza below
			'\u0627', '\u0627'  // Plain Alef

		};
	

		//------------------------------------------------------------------------------------------
		
		private Shaper() {}

		//------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Является ли символ аль-ефом (любой из разновидностей)
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private bool IsAlefChar(char ch) 
		{ 
			return ch == '\u0622' || ch == '\u0623' || ch == '\u0625' || ch == '\u0627'; 	
		}
		/// <summary>
		/// Является ли символ лямом
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private bool IsLamChar(char ch) 
		{ 
			return ch == '\u0644';
		}
		/// <summary>
		/// Является ли символ лям-алефом (любой из разновидностей)
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private bool IsLamAlefChar(char ch) 
		{ 
			return ch >= '\ufef5' && ch <= '\ufefC';
		}
		/// <summary>
		/// Является ли символ не участвующим в связывании
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private bool IsTransparentChar(char ch) 
		{ 
            // Characters in this range are copied through by Shape and leave the joining state
            // untouched.
            return ch >= '\u064b' && ch <= '\u065e';
		}

		private bool InShapeRange(char ch) 
		{
			return ch >= SHAPE_MAP_RANGE[0] && ch <= SHAPE_MAP_RANGE[1];
		}
		private bool InDeshapeRange(char ch) 
		{
			// Lam-alef ligatures count as deshapable even though they lie beyond
			// DESHAPE_MAP_RANGE.
			return (ch >= DESHAPE_MAP_RANGE[0] && ch <= DESHAPE_MAP_RANGE[1]) || IsLamAlefChar(ch);
		}
		//------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Может ли предыдущий символ быть связан со следующим
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private bool IsLinkableBefore(char ch) 
		{
            if (!InShapeRange(ch))
				return false;
			int offset=ch-SHAPE_MAP_RANGE[0];
			byte type=CHAR_LINK_TYPE[offset];
			return type!=NONE;
		}
		/// <summary>
		/// Может ли следующий символ быть связан с предыдущим
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private bool IsLinkableAfter(char ch) 
		{
			if (!InShapeRange(ch))
				return false;
			int offset=ch-SHAPE_MAP_RANGE[0];
			byte type=CHAR_LINK_TYPE[offset];
			return (type==DUAL || type==CAUSING);			
		}

		/// <summary>
		/// Получить тип связывания указанного символа
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private byte GetCharLinkType(char ch) 
		{ 
			if (!InShapeRange(ch))
				return NONE;
			int offset = ch - SHAPE_MAP_RANGE[0];
			
			return CHAR_LINK_TYPE[offset];
		}
		
		//------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Сформировать (заменить) данный символ 
		/// </summary>
		/// <param name="ch"></param>
		/// <param name="context"></param>
		/// <returns></returns>
		private char ShapeChar(char ch, int context) 
		{ 
			if (!InShapeRange(ch))
				return ch;
			int offset = ch - SHAPE_MAP_RANGE[0];
						
			switch (CHAR_LINK_TYPE[offset]) 
			{
				case NONE:
					return SHAPE_MAP[offset];
				case BEFORE: 
					// BEFORE letters have only isolated and final forms: context % 2 turns INITIAL
					// into isolated and MEDIAL into final.
					return (char)(SHAPE_MAP[offset] + context % 2);
				case DUAL: 
					return (char)(SHAPE_MAP[offset] + context);
				// CAUSING (tatweel) comes back unchanged.
				default: 
					return ch;
			}
			
		}
		/// <summary>
		/// Вернуть (отменить) формы данного символа (найти корневой символ)
		/// </summary>
		/// <param name="ch"></param>
		/// <returns></returns>
		private char DeshapeChar(char ch) 
		{
			if (!InDeshapeRange(ch))
				return ch;
			int offset = ch - DESHAPE_MAP_RANGE[0];
			return DESHAPE_MAP[offset];
		}
		
		private char ShapeLamAlef(char chAlef, int context)
		{
			if (!IsAlefChar(chAlef))
				return chAlef;			
			int offset = chAlef - LAMALEF_SHAPE_MAP_RANGE[0];
			return (char)(LAMALEF_SHAPE_MAP[offset] + context % 2);
		}

		private char DeshapeLamAlef(char ch)
		{
			if (!IsLamAlefChar(ch))
				return ch;			
			int offset = ch - LAMALEF_DESHAPE_MAP_RANGE[0];
			return LAMALEF_DESHAPE_MAP[offset];
		}
		//------------------------------------------------------------------------------------------
		
		/// <summary>
		/// Деформировать текст
		/// </summary>
		/// <param name="text"></param>
		/// <param name="newText"></param>
		/// <returns></returns>
		private int Shape(char[] text, char[] newText) 
		{ 
			// Shapes text in logical order. newText must hold up to two chars per input char,
			// because of the ZWSP inserted after alef.
			int prev = ISOLATED; // prev shape type: ISOLATED, FINAL, INITIAL or MEDIAL
			int count = 0; // count of chars in newText
						
			for (int i = 0; i < text.Length; i++) 
			{
				char ch = text[i];
				int nextPos = i+1;			
				
				//--------------------------------------------------
				
				byte chType = GetCharLinkType(ch);
				
				if (chType == CAUSING) 
				{
					newText[count++] = ch;
					// Tatweel joins on both sides, so the following letter takes a final or medial
					// form.
					prev = MEDIAL;
					continue;
				}
				
				if (IsTransparentChar(ch)) 
				{
					// prev is left as it is, so the letters around a mark join as if the mark were
					// absent.
					newText[count++] = ch;
					continue;
				}
				
				// nextPos stops on the first non-transparent char after i, or on the last char.
				// When i is the last char, nextPos stays at text.Length and no look-ahead is done.
				for(;nextPos < text.Length-1 && IsTransparentChar(text[nextPos]);nextPos++){};	
				
				// FINAL if the previous letter joins forward, else ISOLATED. Adding INITIAL below
				// turns FINAL into MEDIAL (1 | 2 = 3).
				int curr = (prev == MEDIAL || prev == INITIAL) ? FINAL : ISOLATED;


				if (nextPos < text.Length) 
				{
					// Handle lam alef
					if (IsLamChar(ch) && IsAlefChar(text[nextPos]))
					{
						// insert ligatured character
						newText[count++] = ShapeLamAlef(text[nextPos], curr);

						// save form of the previous character for the next iteration
						prev = curr; 

						// save transparent (<0)-characters
						Array.Copy(text, i+1, newText, count, nextPos-i-1);
						// Marks between lam and alef are placed after the ligature; i = nextPos
						// then skips the alef.
						count+=nextPos-i-1;

						// skip the next character 
						i = nextPos;
						// curr never gains INITIAL here, so the letter after a ligature starts
						// isolated or initial.
						continue;						
					}

					if (IsLinkableAfter(ch) && IsLinkableBefore(text[nextPos]))
					{
						curr |= INITIAL;
					}
				} 

				newText[count++] = ShapeChar(ch, curr);
					
				// save form of the previous character for the next iteration
				prev = curr; 

				// Handle alef/lam special char
				if (nextPos < text.Length && IsAlefChar(ch) && IsLamChar(text[nextPos]))
				{
					newText[count++] = ZWSP;
				}
			}

			return count;
		}

		private int Deshape(char[] text, char[] newText) 
		{ 
			int count = 0;
						
			for (int i = 0; i < text.Length; i++) 
			{
				char ch = text[i];
				// The output order is alef then lam because RestoreText deshapes the reversed
				// stored line; reversing it afterwards puts lam first. Each ligature yields two
				// chars, which is why Deshape(string) doubles the buffer.
				if (IsLamAlefChar(ch)) // Handle Lam_Alef
				{
					newText[count++] = DeshapeLamAlef(ch);
					newText[count++] = '\u0644';
				}
				else if (ch != ZWSP)
					newText[count++] = DeshapeChar(ch);
			}

			return count;
		}
		//------------------------------------------------------------------------------------------
		
		public string Shape(string text) 
		{
			// Null or empty input is returned as it is, unlike Processor.ProcessText, which
			// returns string.Empty.
			if (text == null || text.Length == 0)
				return text;
						
			char[] src = text.ToCharArray();

			// Output array need more space for Lam-Alef 
			char[] dst = new char[src.Length*2];			
			// At most one letter plus one ZWSP is written per input char, so 2 * length always
			// suffices.
			int n=Shape(src, dst);

			return new string(dst, 0, n);
		}
		
		public string Deshape(string text) 
		{
			if (text == null || text.Length == 0)
				return text;
						
			char[] src = text.ToCharArray();

			char[] dst = new char[src.Length*2];			
			int n=Deshape(src, dst);
			
			return new string(dst, 0, n);
		}
	}

}
