using Microsoft.Xna.Framework.Input;
using Shmup.Components;
using Shmup.Messages;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Action = Shmup.Messages.Action;

namespace Shmup
{
    /// <summary>
    /// Saves the options to options.xml in the working directory and loads them back. Write stores
    /// both volumes and, under controls, one element per action named after its enum value, holding
    /// a key and a button child. Read rebuilds the component from the same layout and always starts
    /// with the menu closed and no rebinding in progress.
    /// </summary>
    public static class SaveSettings
    {
        public static void Write(OptionsComponent options)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
                NewLineOnAttributes = true,
            };
            // Creating the writer replaces any existing options.xml.
            using (XmlWriter writer = XmlWriter.Create(Path.Join(Directory.GetCurrentDirectory(), "options.xml"), settings))
            {
                writer.WriteStartElement("options");
                writer.WriteElementString("music", options.musicVolume.ToString());
                writer.WriteElementString("sfx", options.sfxVolume.ToString());
                writer.WriteStartElement("controls");
                foreach (var kv in options.bindings)
                {
                    // Deconstructs the pair into the action and its keyboard key and gamepad
                    // button.
                    var (action, (key, button)) = kv;
                    writer.WriteStartElement(action.ToString());
                    writer.WriteElementString("key", key.ToString());
                    writer.WriteElementString("button", button.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        public static OptionsComponent Read()
        {
            OptionsComponent options;
            options.menuOpen = false;
            options.rebinding = false;
            options.bindings = new Dictionary<Action, (Keys, Buttons)>();

            XmlDocument doc = new XmlDocument();
            doc.Load(Path.Join(Directory.GetCurrentDirectory(), "options.xml"));
            options.musicVolume = Convert.ToInt32(doc.GetElementsByTagName("music").Item(0).InnerText);
            options.sfxVolume = Convert.ToInt32(doc.GetElementsByTagName("sfx").Item(0).InnerText);
            // get everything in the controls element
            foreach (XmlNode node in doc.GetElementsByTagName("controls").Item(0))
            {
                // Each child of controls is one action; a key, button or element name that fails
                // to parse keeps its enum's default value, because the TryParse results are
                // ignored.
                Keys key;
                Enum.TryParse(node.SelectSingleNode("./key").InnerText, out key);
                Buttons button;
                Enum.TryParse(node.SelectSingleNode("./button").InnerText, out button);
                Action action;
                Enum.TryParse(node.LocalName, out action);
                // Add throws if the file holds two elements for the same action.
                options.bindings.Add(action, (key, button));
            }
            return options;
        }
    }
}
