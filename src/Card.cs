/*
 * Plain record for one quiz question, mapped to a table through the SQLite attributes, with five
 * options lettered a to e. getEnunciado and getImagem let callers reach an option's text and
 * picture by index, where 0 to 4 stand for a to e.
 */
using UnityEngine;

public class Card
{
	/// <summary>
	/// Marked as primary key and autoincrement, so the database assigns the id on insert.
	/// </summary>
	[SQLite4Unity3d.PrimaryKey, SQLite4Unity3d.AutoIncrement]
	public int id { get; set; }
	public string enunciado { get; set; }
	public string img_url { get; set; }
	public int nivel_id { get; set; }
	public int grupo_id { get; set; }
	public string enunciado_a { get; set; }
	public string imagem_a { get; set; }
	public string enunciado_b { get; set; }
	public string imagem_b { get; set; }
	public string enunciado_c { get; set; }
	public string imagem_c { get; set; }
	public string enunciado_d { get; set; }
	public string imagem_d { get; set; }
	public string enunciado_e { get; set; }
	public string imagem_e { get; set; }
	/// <summary>
	/// Holds the letter of the right option; callers turn it into an index with correta[0]-'a', so
	/// "c" becomes 2.
	/// </summary>
	public string correta { get; set; }
	public string dica { get; set; }
	public string comentario { get; set; }

	/// <summary>
	/// Any index outside 0 to 4 returns the literal text "error" instead of throwing.
	/// </summary>
	public string getEnunciado(int n){
		string tmp;
		switch(n){
			case 0: tmp = enunciado_a; break;
			case 1: tmp = enunciado_b; break;
			case 2: tmp = enunciado_c; break;
			case 3: tmp = enunciado_d; break;
			case 4: tmp = enunciado_e; break;
			default: tmp = "error"; break;
		}
		return tmp;
	}

	/// <summary>
	/// Same index mapping and "error" fallback as getEnunciado.
	/// </summary>
	public string getImagem(int n){
		string tmp;
		switch(n){
			case 0: tmp = imagem_a; break;
			case 1: tmp = imagem_b; break;
			case 2: tmp = imagem_c; break;
			case 3: tmp = imagem_d; break;
			case 4: tmp = imagem_e; break;
			default: tmp = "error"; break;
		}
		return tmp;
	}

    public override string ToString()
    {
        return string.Format("Card Object id {0}", id);
    }

}
