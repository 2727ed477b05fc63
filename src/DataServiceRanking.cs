using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A store of results in the database of that name under Application.persistentDataPath, its
/// table made when missing.
/// </summary>
public class DataServiceRanking
{
	private SQLite4Unity3d.SQLiteConnection _connection;

	public DataServiceRanking(string databaseName){
		Directory.CreateDirectory(Application.persistentDataPath);
		_connection = new SQLite4Unity3d.SQLiteConnection(Path.Combine(Application.persistentDataPath, databaseName));
		_connection.CreateTable<Ranking>();
	}

	/// <summary>
	/// Empties the store by making its table anew.
	/// </summary>
	public void CreateDB(){
		_connection.DropTable<Ranking>();
		_connection.CreateTable<Ranking>();
	}

	public void CreateRanking(string user, string institute, string country, int score, int time, int dificulty){
		_connection.Insert(new Ranking { user = user, institute = institute, country = country, Score = score, Time = time, Dificulty = dificulty });
	}

	public IEnumerable<Ranking> GetRanking(){
		return _connection.Table<Ranking>();
	}

	/// <summary>
	/// Ordered as the server orders them: Score descending, then Time ascending.
	/// </summary>
	public IEnumerable<Ranking> GetRanking(int dificulty){
		return _connection.Table<Ranking>().Where(r => r.Dificulty == dificulty).OrderByDescending(r => r.Score).ThenBy(r => r.Time);
	}

	public void RemoveRanking(int id){
		_connection.Delete<Ranking>(id);
	}

	public int Count(){
		return _connection.Table<Ranking>().Count();
	}
}
