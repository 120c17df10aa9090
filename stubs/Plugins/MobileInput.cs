// Stand-in for the MobileInput plug-in (native input fields): Text reads and writes the InputField on its object.
using UnityEngine;
using UnityEngine.UI;

namespace Mopsicus.Plugins.MobileInput
{
    public class MobileInput : MonoBehaviour
    {
        public string Text
        {
            get => GetComponent<InputField>().text;
            set => GetComponent<InputField>().text = value;
        }
    }
}
