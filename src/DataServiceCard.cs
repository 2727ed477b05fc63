using System.Collections.Generic;
using System.IO;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Reads the question database of that name in StreamingAssets.
/// </summary>
public class DataServiceCard
{
	private SQLite4Unity3d.SQLiteConnection _connection;

	public DataServiceCard(string databaseName){
		_connection = new SQLite4Unity3d.SQLiteConnection(Path.Combine(Application.streamingAssetsPath, databaseName), SQLite4Unity3d.SQLiteOpenFlags.ReadOnly);
	}

	public IEnumerable<Group> GetGroups(){
		return _connection.Query<Group>("select * from Grupo");
	}

	public IEnumerable<Group> GetLevels(){
		return _connection.Query<Group>("select * from Nivel");
	}

	public IEnumerable<Group> GetLevel(int id){
		return _connection.Query<Group>("select * from Nivel where id = ?", id);
	}

	public IEnumerable<Card> GetCards(){
		return select("", new List<object>());
	}

	public IEnumerable<Card> GetCards(int nivel){
		return select(" and nivel_id = ?", new List<object> { nivel });
	}

	/// <summary>
	/// Only the groups chosen in PlayerPrefs "Grupos", all of them when that list is empty, in a
	/// new random order at each call: CARD relies on it to find a card not yet used.
	/// </summary>
	IEnumerable<Card> select(string where, List<object> args){
		JSONNode data = JSON.Parse(PlayerPrefs.GetString("Grupos", "{\"Grupos\":[]}"));
		List<string> marks = new List<string>();
		for (int i = 0; i < data["Grupos"].Count; i++){
			marks.Add("?");
			args.Add((int)data["Grupos"][i]);
		}
		if (marks.Count > 0) where += " and grupo_id in (" + string.Join(",", marks) + ")";
		return _connection.Query<Card>("select * from Card where 1 = 1" + where + " order by random()", args.ToArray());
	}
}
