/*
 * Stand-in for TNet's DataNode. The game names it only as the argument type of
 * TNet.IDataNodeSerializable (src/TNet/TNetTypes.cs) and never builds or reads one, so the class has no
 * members. Part of the TNet replacement in stubs/TNet.
 */
namespace TNet
{
	public class DataNode
	{
	}
}
