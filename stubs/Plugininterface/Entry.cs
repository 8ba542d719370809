// Stand-in for Plugininterface.Entry, the object through which the CNC control program lets a
// plugin read and drive the machine. It holds only the members the plugin calls; the machine's
// state is kept in public collections, for the host stand-in and the tests to set and read.
using System.Collections.Concurrent;
using System.IO;

namespace Plugininterface
{
    public class Entry
    {
        public class Pluginproperties
        {
            public string author;
            public string pluginname;
            public string pluginversion;
        }

        public readonly ConcurrentDictionary<int, string> Fields = new ConcurrentDictionary<int, string>();
        public readonly ConcurrentDictionary<int, bool> LEDs = new ConcurrentDictionary<int, bool>();
        public readonly ConcurrentDictionary<int, bool> Buttons = new ConcurrentDictionary<int, bool>();
        public readonly ConcurrentDictionary<int, bool> Checkboxes = new ConcurrentDictionary<int, bool>();
        // Output pins keyed "port.pin", true while high.
        public readonly ConcurrentDictionary<string, bool> Outpins = new ConcurrentDictionary<string, bool>();
        public readonly ConcurrentQueue<string> Codes = new ConcurrentQueue<string>();
        public readonly ConcurrentQueue<int> Calledbuttons = new ConcurrentQueue<int>();
        readonly string profile;

        // profile: the path of the ini-style profile file that Readkey reads.
        public Entry(string profile)
        {
            this.profile = profile;
        }

        // The screen flag is ignored: the plugin always uses the same one for a field.
        public string Getfield(bool isAS3, int fieldnumber)
        {
            string text;
            return Fields.TryGetValue(fieldnumber, out text) ? text : "";
        }

        public void Setfieldtext(bool isAS3, string text, int fieldnumber)
        {
            Fields[fieldnumber] = text;
        }

        public void Validatefield(bool isAS3, int fieldnumber)
        {
        }

        public bool GetLED(int lednumber)
        {
            return Lit(LEDs, lednumber);
        }

        public void Switchbutton(bool isAS3, bool state, int buttonnumber)
        {
            Buttons[buttonnumber] = state;
        }

        public bool Getbuttonstate(int buttonnumber)
        {
            return Lit(Buttons, buttonnumber);
        }

        public bool Getcheckboxstate(bool isAS3, int checkboxnumber)
        {
            return Lit(Checkboxes, checkboxnumber);
        }

        // Runs a code: the spindle codes drive the direction LEDs 50 (M3) and 51 (M4) as on the machine.
        public void Code(string code)
        {
            Codes.Enqueue(code);
            if (code == "M3" || code == "M4" || code == "M5")
            {
                LEDs[50] = code == "M3";
                LEDs[51] = code == "M4";
            }
        }

        // The value of key in [section] of the profile file, or defaultvalue when any of them is absent.
        public string Readkey(string section, string key, string defaultvalue)
        {
            if (!File.Exists(profile))
                return defaultvalue;
            string current = null;
            foreach (string raw in File.ReadAllLines(profile))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2);
                else if (current == section && equals > 0 && line.Substring(0, equals).Trim() == key)
                    return line.Substring(equals + 1).Trim();
            }
            return defaultvalue;
        }

        public void Setoutpin(int port, int pin)
        {
            Outpins[port + "." + pin] = true;
        }

        public void Clroutpin(int port, int pin)
        {
            Outpins[port + "." + pin] = false;
        }

        public void Callbutton(int buttonnumber)
        {
            Calledbuttons.Enqueue(buttonnumber);
        }

        static bool Lit(ConcurrentDictionary<int, bool> states, int number)
        {
            bool on;
            return states.TryGetValue(number, out on) && on;
        }
    }
}
