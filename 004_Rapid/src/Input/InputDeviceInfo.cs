using System;
using System.Collections.Generic;
using System.IO;
using Rapid.IO;
using Rapid.Xml;
using UnityEngine;

namespace Rapid.Input
{
    public partial class InputDeviceInfo
    {
        [SerializeIgnore]
        public string DeviceName;
        public string Id;

        [Serialize(SerializeFlags.AttributeOnly)]
        public string Icon;
        public List<InputInfo> Inputs = null;

        /// <summary>
        /// Reads the device list file and looks for the specified device id for use later
        /// </summary>
        /// <param name="deviceListPath">Where the device list file lies</param>
        /// <param name="deviceName">What device we are looking for</param>
        /// <param name="id">The output id, or null if none was found</param>
        /// <returns>True if we found the id in the device list</returns>
        public static bool FindDeviceInfoFile(string deviceListPath, string deviceName, out string id)
        {
            return FindDeviceInfoFileInDeviceList(File.ReadAllText(deviceListPath), deviceName, out id);
        }

        /// <summary>
        /// Looks for the specified device id in the text of a device list
        /// </summary>
        /// <param name="devicesList">The text of the device list</param>
        /// <param name="deviceName">What device we are looking for</param>
        /// <param name="id">The output id, or null if none was found</param>
        /// <returns>True if we found the id in the device list</returns>
        public static bool FindDeviceInfoFileInDeviceList(string devicesList, string deviceName, out string id)
        {
            // id stays null on every false return.
            id = null;
            string text = devicesList;
            // Plain substring match on the first occurrence, so a name that is part of a longer
            // name also matches.
            int i = text.IndexOf(deviceName);
            if (i < 0)
            {
                return false;
            }
            // The id sits on the line just before the nearest '{' that precedes the name. For
            // "Pad01\n{\n  Gamepad X\n}" and "Gamepad X", id is "Pad01". If no '{' comes before
            // the name, the result is false.
            while(--i > 0)
            {
                if(text[i] == '{')
                {
                    i--;
                    // Skip line breaks between the id line and '{'. After this, e marks the id's
                    // last character.
                    while ((text[i] == '\n' || text[i] == '\r') && i > 0)
                        i--;
                    int e = i;
                    i--;

                    bool littleNumberFlag = true;

                    // Walk back to the start of the id line. The line begins after a line break or
                    // a '}', or at the start of the text.
                    while (i > 0 && littleNumberFlag)
                    {
                        switch(text[i])
                        {
                            case '\n':
                            case '\r':
                            case '}':
                                i++;
                                littleNumberFlag = false;
                                break;

                            default:
                                i--;
                                break;
                        }

                    }
                    // An empty id line means the block has no id.
                    if(e - i <= 0)
                        throw new Exception("Malformed list file");
                    System.Text.StringBuilder sb =
                        new System.Text.StringBuilder(128);
                    for (int j = i; j <= e; j++)
                        sb.Append(text[j]);
                    id = sb.ToString();
                    return true;
                }
            }
            return false;
        }

        public InputDeviceInfo()
        {
        }

        /// <summary>
        /// Creates and initializes an InputDeviceInfo with a device name
        /// </summary>
        /// <param name="deviceName"></param>
        public InputDeviceInfo(string deviceName)
        {
            DeviceName = deviceName;
        }

        /// <summary>
        /// Finds the device id in a device list
        /// </summary>
        /// <param name="deviceListPath"></param>
        public bool FindDeviceId(string deviceListPath, out string id)
        {
            return FindDeviceInfoFile(deviceListPath, DeviceName, out id);
        }

        public void Load(string path)
        {
            XmlCollection xml = XmlCollection.Load(path);
            if (xml == null)
                throw new Exception("No file found");
            FromXml(xml.Root);
        }

        public InputInfo Find(string id)
        {
            // Inputs is null until assigned, so it must be set first. Returns the first input with
            // this name, or null.
            for(int i = 0; i < Inputs.Count; i++)
            {
                if(Inputs[i].InputName == id)
                    return Inputs[i];
            }
            return null;
        }

        public void MapTo<T>(IList<T> inputs)  where T : IInput
        {
            for (int i = 0; i < inputs.Count; i++)
            {
                T control = inputs[i];
                if (control == null)
                    continue;
                // There is no break, so when names repeat the last matching input wins. Controls
                // with no match keep their current Info.
                for (int j = 0; j < Inputs.Count; j++)
                {
                    if (Inputs[j].InputName == control.Name)
                    {
                        control.Info = Inputs[j];
                    }
                }
            }
        }

    }
}
