// Stand-in for Microsoft Word's automation interface (Microsoft.Office.Interop.Word).
// Word is a host program that can't run here, so this keeps only the members that
// ClassSupportReport calls: the document keeps the text inserted through its selection,
// each table ends its own line, and SaveAs writes that text to the file it is given.
// Page setup, fonts, tab stops, table formats and Visible only keep or accept their values.
using System.IO;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
	public enum WdOrientation { wdOrientPortrait = 0 }

	public enum WdTableFormat { wdTableFormatSimple3 = 3 }

	public class Application
	{
		private Documents _documents = new Documents();

		public Documents Documents
		{
			get { return _documents; }
		}

		public Selection Selection
		{
			get { return _documents.Active.Selection; }
		}

		public bool Visible { get; set; }
	}

	public class ApplicationClass : Application
	{
	}

	public class Documents
	{
		internal Document Active;

		public Document Add(ref object Template, ref object NewTemplate,
			ref object DocumentType, ref object Visible)
		{
			Active = new Document();
			return Active;
		}
	}

	public class Document
	{
		internal StringBuilder Text = new StringBuilder();
		internal Selection Selection;

		public Document()
		{
			Selection = new Selection(this);
		}

		public PageSetup PageSetup { get; } = new PageSetup();

		public Range Content { get; } = new Range();

		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments,
			ref object Password, ref object AddToRecentFiles, ref object WritePassword,
			ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts,
			ref object SaveNativePictureFormat, ref object SaveFormsData,
			ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks,
			ref object AllowSubstitutions, ref object LineEnding)
		{
			// Unlike Word, which saves in the format FileFormat asks for, this stub writes the
			// inserted text as plain text and ignores every other argument.
			File.WriteAllText(FileName.ToString(), Text.ToString());
		}
	}

	public class PageSetup
	{
		public WdOrientation Orientation { get; set; }
		public float LeftMargin { get; set; }
		public float TopMargin { get; set; }
		public float BottomMargin { get; set; }
		public float RightMargin { get; set; }
	}

	public class Range
	{
		public Font Font { get; } = new Font();

		public Paragraphs Paragraphs { get; } = new Paragraphs();

		public void Select()
		{
		}
	}

	public class Font
	{
		public string Name { get; set; }
		public float Size { get; set; }
		public int Bold { get; set; }
	}

	public class Paragraphs
	{
		public TabStops TabStops { get; } = new TabStops();
	}

	public class TabStops
	{
		public void Add(float Position, ref object Alignment, ref object Leader)
		{
		}
	}

	public class Selection
	{
		private Document _doc;

		internal Selection(Document doc)
		{
			_doc = doc;
		}

		public Range Range
		{
			get { return _doc.Content; }
		}

		public void InsertAfter(string Text)
		{
			_doc.Text.Append(Text);
		}

		// Inserted text always goes to the end, where collapsing leaves it.
		public void Collapse(ref object Direction)
		{
		}

		// The converted text becomes a table of its own, so what follows starts a new line.
		public Table ConvertToTable(object Separator, object NumRows, object NumColumns,
			object InitialColumnWidth, object Format, object ApplyBorders, object ApplyShading,
			object ApplyFont, object ApplyColor, object ApplyHeadingRows, object ApplyLastRow,
			object ApplyFirstColumn, object ApplyLastColumn, object AutoFit,
			object AutoFitBehavior, object DefaultTableBehavior)
		{
			// Separator, row and column counts are ignored, so the text stays exactly as inserted;
			// Word would split it into table cells.
			if(_doc.Text.Length > 0 && _doc.Text[_doc.Text.Length - 1] != '\n')
				_doc.Text.Append('\n');
			return new Table();
		}
	}

	public class Table
	{
		public void AutoFormat(object Format, object ApplyBorders, object ApplyShading,
			object ApplyFont, object ApplyColor, object ApplyHeadingRows, object ApplyLastRow,
			object ApplyFirstColumn, object ApplyLastColumn, object AutoFit)
		{
		}

		public void AutoFormat(ref object Format, ref object ApplyBorders, ref object ApplyShading,
			ref object ApplyFont, ref object ApplyColor, ref object ApplyHeadingRows,
			ref object ApplyLastRow, ref object ApplyFirstColumn, ref object ApplyLastColumn,
			ref object AutoFit)
		{
		}
	}
}
