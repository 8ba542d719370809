// Stand-in for the CNC control program that loads the plugin: it creates the plugin, hands it
// the Entry stand-in, runs its loop and raises its events from lines read on standard input.
using Plugininterface;
using Plugins;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Host
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var entry = new Entry(args.Length > 0 ? args[0] : "stubs/Host/Profile.ini");
            var plugin = new UCCNCplugin();
            plugin.Init_event(entry);
            var properties = plugin.Getproperties_event(new Entry.Pluginproperties());
            Console.WriteLine(properties.pluginname + " " + properties.pluginversion + " by " + properties.author);
            plugin.Startup_event();
            new Thread(() =>
            {
                while (true)
                {
                    plugin.Loop_event();
                    Thread.Sleep(100);
                }
            }) { IsBackground = true }.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, 3);
                try
                {
                    switch (words[0])
                    {
                        case "press": plugin.Buttonpress_event(int.Parse(words[1]), true); break;
                        case "key": plugin.Buttonpress_event(int.Parse(words[1]), false); break;
                        case "type": plugin.Textfieldtexttyped_event(int.Parse(words[1]), true, words.Length > 2 ? words[2] : ""); break;
                        case "cycle": plugin.Cyclethreadstart_event(); break;
                        case "inform": Console.WriteLine(plugin.Informplugin_event(line.Substring("inform".Length).Trim())); break;
                        case "led": entry.LEDs[int.Parse(words[1])] = words[2] == "on"; break;
                        case "button": entry.Buttons[int.Parse(words[1])] = words[2] == "on"; break;
                        case "check": entry.Checkboxes[int.Parse(words[1])] = words[2] == "on"; break;
                        case "field": entry.Fields[int.Parse(words[1])] = words.Length > 2 ? words[2] : ""; break;
                        default: Console.WriteLine("unknown: " + line); break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
                Console.WriteLine("buttons: " + Lit(entry.Buttons) + " | leds: " + Lit(entry.LEDs) + " | pins: " + Lit(entry.Outpins)
                    + " | codes: " + string.Join(" ", entry.Codes) + " | called: " + string.Join(" ", entry.Calledbuttons)
                    + " | fields: " + string.Join(" ", entry.Fields.OrderBy(field => field.Key).Select(field => field.Key + "=" + field.Value)));
            }
            plugin.Shutdown_event();
            Environment.Exit(0); // ends a tool check still waiting on its own thread
        }

        static string Lit<T>(ConcurrentDictionary<T, bool> states)
        {
            return string.Join(" ", states.Where(state => state.Value).Select(state => state.Key).OrderBy(key => key));
        }
    }
}
