/// <summary>
/// One result, kept in DataBaseSend.db or DataBaseGet.db and sent to the ranking server. Property
/// names are the server's field names.
/// </summary>
public class Ranking
{
	[SQLite4Unity3d.PrimaryKey, SQLite4Unity3d.AutoIncrement]
	public int id { get; set; }
	public string user { get; set; }
	public string institute { get; set; }
	public string country { get; set; }
	public int Score { get; set; }
	public int Time { get; set; }
	public int Dificulty { get; set; }

	/// <summary>
	/// What one line of a ranking tab shows.
	/// </summary>
	public override string ToString()
	{
		return string.Format("{0} - {1} - {2} - {3} - {4}", user, institute, country, Score, Time);
	}
}
