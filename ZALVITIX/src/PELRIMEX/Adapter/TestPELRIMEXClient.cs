/*
 * Declares a Unity component in the adapter namespace with no members.
 */
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
namespace PELRIMEX.Adapter
{
    public class TestPELRIMEXClient : MonoBehaviour
    {
    }
}
