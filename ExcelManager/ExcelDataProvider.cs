using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace ElveRo.PG5.ExcelManager
{
	/// <summary>
	/// How an Excel file is opened.
	/// </summary>
	public enum Access
	{
		Write
	}

	/// <summary>
	/// Writes an Excel 97-2003 workbook (.xls): work sheets with a header row and rows of text
	/// below it. The file is created at once (so that a file that can't be written fails here)
	/// and the workbook is written into it on Dispose.
	/// </summary>
	public class ExcelDataProvider : IDisposable
	{
		private readonly HSSFWorkbook workbook = new HSSFWorkbook();
		private readonly FileStream stream;

		public ExcelDataProvider(string fileName, Access access)
		{
			stream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
		}

		/// <summary>
		/// Adds a work sheet whose first row holds the column titles.
		/// </summary>
		public void CreateWorkSheet(string sheetName, List<string> header)
		{
			ISheet sheet = workbook.CreateSheet(sheetName);
			ICellStyle style = workbook.CreateCellStyle();
			IFont font = workbook.CreateFont();
			font.IsBold = true;
			style.SetFont(font);
			IRow row = sheet.CreateRow(0);
			for (int i = 0; i < header.Count; i++)
			{
				ICell cell = row.CreateCell(i);
				cell.SetCellValue(header[i]);
				cell.CellStyle = style;
			}
		}

		/// <summary>
		/// Appends the rows below the last row of the work sheet, one cell a text.
		/// </summary>
		public void WriteData(string sheetName, List<string[]> data)
		{
			ISheet sheet = workbook.GetSheet(sheetName);
			int rowIndex = sheet.PhysicalNumberOfRows;
			foreach (string[] texts in data)
			{
				IRow row = sheet.CreateRow(rowIndex++);
				for (int i = 0; i < texts.Length; i++)
				{
					row.CreateCell(i).SetCellValue(texts[i]);
				}
			}
		}

		public void Dispose()
		{
			using (stream)
			{
				workbook.Write(stream);
			}
		}
	}
}
