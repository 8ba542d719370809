using Plugininterface;
using Plugins;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

public class PluginTests
{
    /// <summary>
    /// The dialog text expected whenever the spindle is started while button 3000 (the clamp) is
    /// lit.
    /// </summary>
    const string Warning = "Pinza ATC aperta, non è possibile accendere il mandrino!";
    readonly Entry entry;
    readonly UCCNCplugin plugin = new UCCNCplugin();
    /// <summary>
    /// Forms are only ever added, never removed, so a form answered or closed earlier is never
    /// picked up again by a later NextDialog.
    /// </summary>
    static readonly HashSet<Form> answered = new HashSet<Form>();

    public PluginTests()
    {
        // The clamp test expects pin "2.5", so the chuck port and pin come from this profile
        // section.
        entry = new Entry(Profile("[ELMERIA Proto CNC]\nchuckPort=2\nchuckPin=5\n"));
        plugin.Init_event(entry);
    }

    static string Profile(string text)
    {
        // GetTempFileName creates an empty file with a unique name, so each test reads its own
        // profile; the file is left behind afterwards.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, text);
        return path;
    }

    // Raises a host event on a thread of its own and answers each dialog that opens, in order.
    // Returns the dialogs' texts, and fails when the event does not end or a dialog is left over.
    static List<string> Run(Action hostEvent, params string[] answers)
    {
        // The event runs off the test thread because a dialog would block it until answered.
        // Making the thread a background thread means a hung event cannot keep the test process
        // alive.
        var thread = new Thread(() => hostEvent()) { IsBackground = true };
        thread.Start();
        var texts = new List<string>();
        foreach (string answer in answers)
            texts.Add(Answer(NextDialog(10000), answer));
        Assert.True(thread.Join(10000), "the event did not end");
        // After the event ends, this waits 300 ms for an unexpected dialog. It closes that dialog
        // before failing, so it is not left open for the next test to find.
        Form extra = NextDialog(300);
        if (extra != null)
            extra.Invoke((Action)extra.Close);
        Assert.Null(extra);
        return texts;
    }

    // An answer names the button to click, or "Close"; "btnOK:12" types 12 into the entry box
    // first. Returns the dialog's text.
    static string Answer(Form form, string answer)
    {
        Assert.NotNull(form);
        string text = null;
        // "btnOK:12" splits into the button name "btnOK" and the text "12"; a plain name gives one
        // part, so nothing is typed.
        string[] parts = answer.Split(':');
        // The controls belong to the dialog's own UI thread, so reading and clicking happen
        // through Invoke.
        form.Invoke((Action)(() =>
        {
            // For other forms, such as the startup message, the type name stands in as the text.
            // StartupShowsAMessageBox only counts these.
            text = form is PluginForm ? form.Controls["textBoxStatus"].Text.Trim() : form.GetType().Name;
            if (parts.Length > 1)
                form.Controls["textBoxDro"].Text = parts[1];
            if (parts[0] == "Close")
                form.Close();
            else
                ((Button)form.Controls[parts[0]]).PerformClick();
        }));
        return text;
    }

    static Form NextDialog(int milliseconds)
    {
        // This polls every 50 ms until the deadline. The do-while form polls at least once even
        // for a very short wait.
        DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
        do
        {
            try
            {
                // OpenForms can change while it is enumerated if another thread opens or closes a
                // form. The resulting InvalidOperationException is swallowed and the check is
                // retried on the next poll.
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && !answered.Contains(f));
                if (form != null && answered.Add(form))
                    return form;
            }
            catch (InvalidOperationException)
            {
            }
            Thread.Sleep(50);
        } while (DateTime.Now < until);
        return null;
    }

    bool Lit(int button) => entry.Getbuttonstate(button);

    [Fact]
    public void LoadFillsTheProperties()
    {
        var properties = plugin.Getproperties_event(new Entry.Pluginproperties());
        Assert.Equal(new[] { "Screen GP_ATC", "2.0", "ELMERIA ixdeRix" },
            new[] { properties.pluginname, properties.pluginversion, properties.author });
    }

    [Fact]
    public void StartupShowsAMessageBox()
    {
        Assert.Single(Run(plugin.Startup_event, "Close"));
    }

    [Fact]
    public void LoopCopiesField2027AndFollowsTheDirectionLeds()
    {
        // Field 2027 is copied to 3000. Lit LED 51 turns 3001 off and 3002 on, whatever 3001 was
        // before.
        entry.Fields[2027] = "7";
        entry.LEDs[51] = true;
        entry.Buttons[3001] = true;
        plugin.Loop_event();
        Assert.Equal("7", entry.Getfield(true, 3000));
        Assert.False(Lit(3001));
        Assert.True(Lit(3002));

        // With loopstop set, the loop changes nothing: field 3000 keeps "7" and 3002 stays lit
        // though LED 51 is off.
        plugin.loopstop = true;
        entry.Fields[2027] = "8";
        entry.LEDs[51] = false;
        plugin.Loop_event();
        Assert.Equal("7", entry.Getfield(true, 3000));
        Assert.True(Lit(3002));
    }

    [Fact]
    public void M3ButtonStopsM4ThenStartsTogglesOffAndWaitsForTheClamp()
    {
        // Starting M3 while M4 runs queues M5 before M3. The stub's Code also sets LEDs 50 and 51
        // to match.
        plugin.Buttonpress_event(3002, true);
        plugin.Buttonpress_event(3001, true);
        Assert.Equal(new[] { "M4", "M5", "M3" }, entry.Codes);
        Assert.True(Lit(3001));
        Assert.False(Lit(3002));

        // A second press on a lit 3001 stops the spindle instead of starting it again.
        plugin.Buttonpress_event(3001, true);
        Assert.Equal("M5", entry.Codes.Last());
        Assert.False(Lit(3001));

        // With the clamp lit, the press only warns: no code is queued, so the count stays at the
        // four earlier codes.
        entry.Buttons[3000] = true;
        Assert.Equal(new[] { Warning }, Run(() => plugin.Buttonpress_event(3001, true), "btnOK"));
        Assert.Equal(4, entry.Codes.Count);
        Assert.False(Lit(3001));
    }

    [Fact]
    public void M4ButtonStopsM3ThenStarts()
    {
        plugin.Buttonpress_event(3001, true);
        plugin.Buttonpress_event(3002, true);
        Assert.Equal(new[] { "M3", "M5", "M4" }, entry.Codes);
        Assert.True(Lit(3002));
        Assert.False(Lit(3001));
    }

    [Fact]
    public void ClampOpensOnlyOnYesWithTheSpindleStoppedAndClosesWithoutAsking()
    {
        entry.Buttons[3002] = true;
        Assert.Equal(new[] { "Mandrino acceso. Impossibile aprire la pinza!" },
            Run(() => plugin.Buttonpress_event(3000, true), "btnOK"));
        entry.Buttons[3002] = false;
        // Answering NO leaves the clamp closed and touches no output pin at all.
        Assert.Equal(new[] { "Confermare apertura pinza." }, Run(() => plugin.Buttonpress_event(3000, true), "btnNO"));
        Assert.False(Lit(3000));
        Assert.Empty(entry.Outpins);

        Run(() => plugin.Buttonpress_event(3000, true), "btnYES");
        Assert.True(Lit(3000));
        Assert.True(entry.Outpins["2.5"]);

        // Closing a lit clamp opens no dialog; Run fails if one appears.
        Run(() => plugin.Buttonpress_event(3000, true));
        Assert.False(Lit(3000));
        Assert.False(entry.Outpins["2.5"]);
    }

    [Fact]
    public void ClampWithANonNumericPortThrowsBeforeAnyChange()
    {
        // chuckPort "A" cannot be parsed. Empty Buttons and Outpins show that the parse comes
        // before any button or pin is changed.
        var badEntry = new Entry(Profile("[ELMERIA Proto CNC]\nchuckPort=A\n"));
        plugin.Init_event(badEntry);
        Assert.Throws<FormatException>(() => plugin.Buttonpress_event(3000, true));
        Assert.Empty(badEntry.Buttons);
        Assert.Empty(badEntry.Outpins);
    }

    [Fact]
    public void AirButtonWarnsFromAnywhereWhenThePressureIsLow()
    {
        const string low = "Pressione circuito aria insufficiente";
        // Button 128 warns whichever flag comes with it, as long as LED 81 is off.
        Assert.Equal(new[] { low }, Run(() => plugin.Buttonpress_event(128, true), "btnOK"));
        Assert.Equal(new[] { low }, Run(() => plugin.Buttonpress_event(128, false), "btnOK"));
        entry.LEDs[81] = true;
        Assert.Empty(Run(() => plugin.Buttonpress_event(128, true)));
    }

    [Fact]
    public void SpindleKeyTogglesM3AndStopsWhileTheClampIsOpen()
    {
        plugin.Buttonpress_event(114, false);
        Assert.True(Lit(3001));
        plugin.Buttonpress_event(114, false);
        Assert.Equal(new[] { "M3", "M5" }, entry.Codes);
        Assert.False(Lit(3001));

        // With the clamp lit, a press with the flag true does nothing, while the same key with
        // false warns and sends M5.
        entry.Buttons[3000] = true;
        Assert.Empty(Run(() => plugin.Buttonpress_event(114, true)));
        Assert.Equal(2, entry.Codes.Count);
        Assert.Equal(new[] { Warning }, Run(() => plugin.Buttonpress_event(114, false), "btnOK"));
        Assert.Equal(new[] { "M3", "M5", "M5" }, entry.Codes);
        Assert.False(Lit(3001));
    }

    [Fact]
    public void TypingField3000WritesField2027()
    {
        plugin.Textfieldtexttyped_event(3000, true, "12");
        Assert.Equal("12", entry.Getfield(false, 2027));
    }

    [Fact]
    public void TypedSpindleCodesWarnAndStopWhileTheClampIsOpen()
    {
        const string typed = "M3 M03 m3 m03 M4 M04 m4 m04";
        // None of the eight spellings opens a dialog or queues a code while the clamp is closed.
        Assert.Empty(Run(() => plugin.Textfieldtexttyped_event(1000, true, typed)));
        entry.Buttons[3000] = true;
        string[] oks = Enumerable.Repeat("btnOK", 8).ToArray();
        // With the clamp lit, each spelling gives one warning and one M5, eight of each.
        Assert.Equal(Enumerable.Repeat(Warning, 8), Run(() => plugin.Textfieldtexttyped_event(1000, true, typed), oks));
        Assert.Equal(Enumerable.Repeat("M5", 8), entry.Codes);
    }

    [Fact]
    public void CycleStartWithTheClampOpenWarnsThenCallsButton130()
    {
        // The clamp is closed here, so cycle start opens no dialog and calls no button.
        Assert.Empty(Run(plugin.Cyclethreadstart_event));
        entry.Buttons[3000] = true;
        Assert.Equal(new[] { "Pinza ATC aperta, non è possibile eseguire il Gcode!" }, Run(plugin.Cyclethreadstart_event, "btnOK"));
        Assert.Equal(new[] { 130 }, entry.Calledbuttons);
    }

    [Fact]
    public void ToolCheckConfirmsOrChangesTheTool()
    {
        entry.Buttons[144] = true;
        entry.Checkboxes[78] = true;
        entry.Fields[897] = "5";
        Assert.Empty(Run(() => plugin.Buttonpress_event(144, true)));
        // The question comes only once button 20003 is lit. Answering YES keeps the tool and runs
        // no code.
        Assert.Equal(new[] { "Confermi utensile in mandrino ?  : 5" }, Run(() => entry.Buttons[20003] = true, "btnYES"));
        Assert.Empty(entry.Codes);

        entry.Checkboxes[78] = false;
        // With checkbox 78 off, the press asks nothing.
        Assert.Empty(Run(() => plugin.Buttonpress_event(144, true)));

        entry.Checkboxes[78] = true;
        entry.LEDs[25] = true;
        // While LED 25 is lit, the event returns with no dialog. The question appears only after
        // the LED clears, so the check goes on after the event has ended.
        Assert.Empty(Run(() => plugin.Buttonpress_event(144, true)));
        entry.LEDs[25] = false;
        Assert.Equal("Confermi utensile in mandrino ?  : 5", Answer(NextDialog(10000), "btnNO"));
        Assert.Equal("Modifica il valore : 5", Answer(NextDialog(10000), "btnYES"));
        // The air warning comes while the new tool is typed: M500 still reads the entry box.
        Form entryDialog = NextDialog(10000);
        // The air warning is answered while the entry dialog stays open and unanswered.
        Assert.Single(Run(() => plugin.Buttonpress_event(128, true), "btnOK"));
        Assert.Equal("Modifica il valore : 5", Answer(entryDialog, "btnOK:12"));
        // M500 is queued from the check's own thread after the entry dialog closes, so the test
        // waits for it rather than checking at once.
        Assert.True(SpinWait.SpinUntil(() => entry.Codes.Contains("M500"), 5000));
        Assert.Equal("12", plugin.Informplugin_event("start"));
    }

    [Fact]
    public void InformReturnsStringsAndRefusesOtherMessages()
    {
        // Before any tool is typed, "start" gives an empty string. Other strings come back
        // unchanged, and a non-string gives "error".
        Assert.Equal("", plugin.Informplugin_event("start"));
        Assert.Equal("G0 X1", plugin.Informplugin_event("G0 X1"));
        Assert.Equal("error", plugin.Informplugin_event(42));
    }

    [Fact]
    public void DialogShowsWhatItIsAskedAndIsDraggedByItsPicture()
    {
        // The first four flags show YES, NO, OK and the entry box, as the Visible checks below
        // confirm.
        using (var yesOk = new PluginForm(true, false, true, false, "Domanda", 1))
        using (var entryDialog = new PluginForm(false, false, true, true, "Valore", 2))
        {
            yesOk.Show();
            entryDialog.Show();
            string[] names = { "btnYES", "btnNO", "btnOK", "textBoxDro" };
            Assert.Equal(new[] { true, false, true, false }, names.Select(name => yesOk.Controls[name].Visible));
            Assert.Equal(new[] { false, false, true, true }, names.Select(name => entryDialog.Controls[name].Visible));
            Assert.Equal("Valore", entryDialog.Controls["textBoxStatus"].Text.Trim());
            // Only the dialog that shows the entry box gives it the focus.
            Assert.NotSame(yesOk.Controls["textBoxDro"], yesOk.ActiveControl);
            Assert.Same(entryDialog.Controls["textBoxDro"], entryDialog.ActiveControl);
            Assert.NotNull(((PictureBox)yesOk.Controls["pictureBoxGui"]).Image);
            Assert.NotNull(((PictureBox)entryDialog.Controls["pictureBoxGui"]).Image);

            Control picture = entryDialog.Controls["pictureBoxGui"];
            // OnMouseDown and OnMouseMove are protected, so they are invoked through reflection to
            // simulate a drag without a real mouse.
            MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            MethodInfo onMouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
            // The button is pressed at (30,10) in the picture and moved by one pixel. The form
            // should then sit with that point under the cursor: with the cursor at (500,400), at
            // (470,390).
            onMouseDown.Invoke(picture, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 30, 10, 0) });
            onMouseMove.Invoke(picture, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 31, 11, 0) });
            Point cursor = Control.MousePosition;
            Assert.Equal(new Point(cursor.X - 30, cursor.Y - 10), entryDialog.Location);
        }
    }
}
