/*
 * Holds three integers filled by FromString from the first match of its pattern, in the order
 * year, month, day. ToString writes them back in that order with hyphens and no zero padding.
 */
using System.Text.RegularExpressions;

// We don't need a time from start of the day to the end so don't include it.
// We just need a simple date scheme.
public struct Date
{
	public int day;
	public int month;
	public int year;

	public bool FromString(string str){
		Regex dateReg = new Regex(@"(\d+)-(\d+)-(\d+)");
		Match match = dateReg.Match(str);

		if(match.Success && 
			int.TryParse(match.Groups[1].Value, out year) &&
			int.TryParse(match.Groups[2].Value, out month) &&
			int.TryParse(match.Groups[3].Value, out day)){
			return true;
		}
		else{
			return false;
		}
	}

	public override string ToString(){
		return year + "-" + month + "-" + day;
	}
}
