/*
 * File manager that takes all of its behaviour from FileManager_Local unchanged.
 */
using UnityEngine;

public class FileManager_Amazon : FileManager_Local
{

}
