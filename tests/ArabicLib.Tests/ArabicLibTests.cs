/*
 * Uses xUnit to check the shared Shaper and Processor instances against exact strings of code
 * points. Shaper maps logical Arabic letters to contextual presentation forms and ligatures, and
 * maps them back. Processor builds on that to put mixed Arabic, Latin and digit text into visual
 * order, restore logical order, mirror paired brackets and classify characters. A change to any
 * mapping table or range makes one of these exact comparisons fail.
 */
using Xunit;

namespace ArabicLib.Tests
{
	public class ShaperTests
	{
		/// <summary>
		/// Every test uses the one shared instance, and none resets it between calls.
		/// </summary>
		private readonly Shaper shaper = Shaper.Instance;

		[Fact]
		public void ShapeGivesContextualForms()
		{
			Assert.Equal("\uFEB3\uFEFC\uFEE1", shaper.Shape("سلام"));
		}

		[Fact]
		public void ShapeFollowsJoiningRules()
		{
			// initial, medial, dal only final, the next letter isolated
			Assert.Equal("\uFE91\uFE92\uFEAA\uFE8F", shaper.Shape("ببدب"));
			// lam-alef ligatures, isolated and final
			Assert.Equal("\uFEFB", shaper.Shape("لا"));
			Assert.Equal("\uFE91\uFEF8", shaper.Shape("بلأ"));
			// a diacritic passes through, tatweel joins both sides
			Assert.Equal("\uFE91\u064E\uFE90", shaper.Shape("\u0628\u064E\u0628"));
			Assert.Equal("\uFE91\u0640\uFE90", shaper.Shape("\u0628\u0640\u0628"));
			// alef before lam gets a zero width space
			Assert.Equal("\uFE8D\u200B\uFEDD", shaper.Shape("ال"));
			// Shape returns null for null input, while ProcessText returns an empty string for
			// null.
			Assert.Null(shaper.Shape(null));
			Assert.Equal("", shaper.Shape(""));
		}

		[Fact]
		public void DeshapeGivesBaseLetters()
		{
			Assert.Equal("\u0645\u0627\u0644\u0633", shaper.Deshape("\uFEE1\uFEFC\uFEB3"));
		}

		[Fact]
		public void DeshapeFollowsRules()
		{
			// All four positional forms of one letter deshape to the same base letter.
			Assert.Equal("\u0628\u0628\u0628\u0628", shaper.Deshape("\uFE8F\uFE90\uFE91\uFE92"));
			// The zero width space that Shape puts between alef and lam is dropped, while Latin
			// text, digits, brackets and diacritics pass through unchanged.
			Assert.Equal("\u0644\u0627 a(1)\u064E", shaper.Deshape("\uFEDD\u200B\uFE8D a(1)\u064E"));
		}
	}

	public class ProcessorTests
	{
		private readonly Processor processor = Processor.Instance;

		[Fact]
		public void ProcessTextGivesVisualOrder()
		{
			Assert.Equal("abc (\uFE8E\uFE92\uFEA3\uFEAE\uFEE3)", processor.ProcessText("(مرحبا) abc"));
		}

		[Fact]
		public void ProcessTextFollowsRules()
		{
			// Each of \r\n, \r and \n comes out as \r\n.
			Assert.Equal("\uFE8F\r\n\uFE8F\r\n\uFE8F\r\n\uFE8F", processor.ProcessText("ب\r\nب\rب\nب"));
			Assert.Equal("\uFE8F»", processor.ProcessText("«ب"));
			// The Latin run keeps its own order and its brackets are not mirrored, but the whole
			// run moves to the right of the Arabic letter.
			Assert.Equal("\uFE8F a(b)c", processor.ProcessText("a(b)c ب"));
			Assert.Equal("abc 12 \uFE8F", processor.ProcessText("ب abc 12"));
			// a point, colon or slash between digits keeps the number in one run
			Assert.Equal("abc 12:30 3.14 \uFE8F", processor.ProcessText("ب 3.14 abc 12:30"));
			Assert.Equal("", processor.ProcessText(null));
			Assert.Equal("", processor.ProcessText(""));
		}

		[Fact]
		public void ProcessTextKeepsArabicAfterNumberAndLatinRun()
		{
			Assert.Equal("\uFE8E\uFE92\uFEA3\uFEAE\uFEE3 kg10", processor.ProcessText("10kg مرحبا"));
		}

		[Fact]
		public void RestoreTextGivesLogicalText()
		{
			Assert.Equal("(مرحبا) abc", processor.RestoreText("abc (\uFE8E\uFE92\uFEA3\uFEAE\uFEE3)"));
		}

		[Fact]
		public void RestoreTextUndoesProcessText()
		{
			// The result differs from the input only in its line break, because the lone \n
			// becomes \r\n.
			Assert.Equal("سلام «ب»\r\nالله 12", processor.RestoreText(processor.ProcessText("سلام «ب»\nالله 12")));
			Assert.Equal("", processor.RestoreText(null));
			Assert.Equal("", processor.RestoreText(""));
		}

		[Fact]
		public void MirrorSwapsBrackets()
		{
			Assert.Equal('»', processor.MirrorSymbol('«'));
			char[] text = "()[]<>{}«»a!".ToCharArray();
			processor.MirrorSymbols(text);
			Assert.Equal(")(][><}{»«a!", new string(text));
		}

		[Fact]
		public void CharacterTestsFollowRanges()
		{
			foreach (char ch in "\u0600\u06FF\u0750\u077F\uFB50\uFDFF\uFE70\uFEFF")
				Assert.True(processor.IsArabicChar(ch));
			foreach (char ch in "\u05FF\u0700\u074F\u0780\uFB4F\uFE00\uFE6F\uFF00a")
				Assert.False(processor.IsArabicChar(ch));
			Assert.True(processor.IsNumeric('0') && processor.IsNumeric('9'));
			// Only ASCII digits count as numeric, so the Arabic-Indic digit one is rejected.
			Assert.False(processor.IsNumeric('/') || processor.IsNumeric(':') || processor.IsNumeric('\u0661'));
			foreach (char ch in "AZaz09")
				Assert.True(processor.IsAlphaNumeric(ch));
			foreach (char ch in "@[`{/:\u00E9")
				Assert.False(processor.IsAlphaNumeric(ch));
			// Space and non-ASCII punctuation count as symbols, but tab, accented Latin letters
			// and Arabic letters do not.
			foreach (char ch in " /:@[`{\u00BF\u2013")
				Assert.True(processor.IsSymbol(ch));
			foreach (char ch in "09AZaz\t\u00C0\u0628")
				Assert.False(processor.IsSymbol(ch));
		}
	}
}
