/// <summary>
/// Store manager that takes all of its behaviour from StoreManager_None unchanged.
/// </summary>
public class StoreManager_Amazon : StoreManager_None
{
}
