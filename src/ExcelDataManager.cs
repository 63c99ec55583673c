/*
 * Reads the exported shop spreadsheet: a tab-separated table whose first line holds the column
 * keys (KEY, TYPE, COIN_AND, ...) and each further line one item. Every row becomes a list of
 * key/value cells, the form ShopValueData is built from.
 */
using System;
using System.Collections.Generic;

public static class ExcelDataManager
{
	public class ItemCellInfo
	{
		public string key;
		public string value;

		public ItemCellInfo(string key, string value)
		{
			this.key = key;
			this.value = value;
		}
	}

	/// <summary>
	/// One list of cells per data row; blank lines are skipped and missing trailing cells read as
	/// empty.
	/// </summary>
	public static List<List<ItemCellInfo>> ReadTable(string text)
	{
		List<List<ItemCellInfo>> rows = new List<List<ItemCellInfo>>();
		if(string.IsNullOrEmpty(text))
		{
			return rows;
		}

		string[] lines = text.Replace("\r", string.Empty).Split('\n');
		string[] keys = null;
		foreach(string line in lines)
		{
			if(line.Trim().Length == 0)
			{
				continue;
			}

			string[] cells = line.Split('\t');
			if(keys == null)
			{
				keys = cells;
				continue;
			}

			List<ItemCellInfo> row = new List<ItemCellInfo>(keys.Length);
			for(int i = 0; i < keys.Length; i++)
			{
				row.Add(new ItemCellInfo(keys[i].Trim(), i < cells.Length ? cells[i].Trim() : string.Empty));
			}
			rows.Add(row);
		}
		return rows;
	}
}
