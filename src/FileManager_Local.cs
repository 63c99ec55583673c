/*
 * The file manager of builds that keep their files on the device only (FileManager_Amazon is
 * one).
 */
using UnityEngine;

public class FileManager_Local : MonoBehaviour
{
}
