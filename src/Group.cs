/// <summary>
/// One row of the Grupo or of the Nivel table: both are read into this class.
/// </summary>
public class Group
{
	public int id { get; set; }
	public string nome { get; set; }
}
