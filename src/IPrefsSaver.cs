/// <summary>
/// Stores, checks and loads string data under a name key.
/// </summary>
public interface IPrefsSaver {
	bool HasKey (string name);
	void Save (string name, string data);
	string Load (string name);
}
