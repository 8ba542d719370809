/*
 * UCCNC plugin that guards the ATC clamp and the spindle through screen buttons, the host's Entry
 * object and PluginForm dialogs. Loop_event keeps a screen field and two direction buttons in step
 * with host values on every pass. The button, typed-text and cycle-start handlers refuse spindle
 * starts or G-code while clamp button 3000 is active, and ask before opening the clamp. A worker
 * thread runs CheckTool to confirm or change the value in field 897 and hands the entered value to
 * an M500 macro through Informplugin_event. Init_event must run first, since every other handler
 * calls through UC.
 */
using Plugininterface;
using System;
using System.Windows.Forms;
using System.Threading;
using static Plugininterface.Entry;

namespace Plugins
{
    public class UCCNCplugin
    {
        /// <summary>
        /// Host interface stored by Init_event; each handler below calls through it, so any call
        /// before Init_event would meet null.
        /// </summary>
        public Entry UC;
        /// <summary>
        /// Output port and pin driven for the clamp, reread from the profile on each press of
        /// button 3000; a missing key yields 0 through the "0" default.
        /// </summary>
        public int chuckPort; // uscita pinza
        public int chuckPin;
        public int Currenttool;
        public string strTool;
        /// <summary>
        /// Last dialog created by a handler, or the entry dialog accepted in CheckTool;
        /// Informplugin_event reads its entry box for "start".
        /// </summary>
        PluginForm myform;
       
        public string StrTool;
        public string rstr;
        bool firstrun = true;
        /// <summary>
        /// When set, Loop_event returns before doing anything; loopworking is true only from the
        /// start of a loop body to its end.
        /// </summary>
        public bool loopstop = false;
        public bool loopworking = false;
        /// <summary>
        /// Answer from the latest dialog shown by a button, text or cycle-start handler.
        /// </summary>
        DialogResult dr = DialogResult.None;
        /// <summary>
        /// True until the first CheckTool run finishes; chooses which condition CheckTool waits on
        /// before asking.
        /// </summary>
        public bool firstReset = true;


        // called once when the plugin is loaded
        public void Init_event(Entry UC)
        {
            this.UC = UC;
        }

        // called once when the plugin is loaded after Init_event
        public Pluginproperties Getproperties_event(Pluginproperties Properties)
        {
            Properties.author = "ELMERIA ixdeRix";
            Properties.pluginname = "Screen GP_ATC";
            // The object passed in by the host is filled in and handed back.
            Properties.pluginversion = "2.0";
            return Properties;
        }

        // called every time the configure button is pressed
        public void Configure_event()
        {
        }

        // called when starting UCCNC
        public void Startup_event()
        {

            // MessageBox.Show is modal, so Startup_event does not return until the box is
            // dismissed.
            MessageBox.Show("Startup event");
          
        }

        // called on every pageup
        public void Showup_event()
        {

        }

        // called on every pagedown
        public void Shutdown_event()
        {
            try
            {
             
            }
            catch (Exception)
            {
              
            }
        }

        // called once per loop
        public void Loop_event()
        {
            if (loopstop) return;
            // loopworking stays true for the whole body; because the catch below swallows host
            // exceptions, the reset at the end still runs when a call throws.
            loopworking = true;

            if (firstrun)
                firstrun = false;
            try
            {
 
                // Field 2027 is copied into field 3000 and validated on every pass;
                // Textfieldtexttyped_event copies edits of 3000 back to 2027, so the two stay
                // mirrored.
                UC.Setfieldtext(true, UC.Getfield(false,2027), 3000);
                UC.Validatefield(true, 3000);



                // LED 50 drives button 3001 and LED 51 drives 3002 on every pass, so a button set
                // by a handler is switched back by the next loop unless its LED agrees.
                if (UC.GetLED(50))
                    UC.Switchbutton(true, true, 3001);
                else
                    UC.Switchbutton(true, false, 3001);


                if (UC.GetLED(51))
                    UC.Switchbutton(true, true, 3002);
                else
                    UC.Switchbutton(true, false, 3002);


            }
            catch (Exception)
            {
            }

            

            loopworking = false;

        }

        /// <summary>
        /// rstr keeps the last answer after the call returns.
        /// </summary>
        public object Informplugin_event(object Message)
        {

      

            // Non-string messages return "error". "start" returns the entry box of the latest
            // handler dialog or accepted tool entry, "" before any. Other strings come back unchanged.
            if (Message is string)
            {
                rstr = Message as string;
              
                if (rstr == "start")
                {
                  
                    rstr = myform?.dro ?? "";
                }

             
            }
            else
            {
                rstr = "error";
            }
             return rstr;

        }
  

        public void Informplugins_event(object Message)
        {

    
        }



        /// <summary>
        /// Onscreen presses of 144, 3000, 3001 and 3002 are handled first, 128 whether onscreen or
        /// not, and 114 only when onscreen is false. Each dialog here is modal, so the handler does
        /// not return until the user clicks.
        /// </summary>
        public void Buttonpress_event(int buttonnumber, bool onscreen)
        {
            if (onscreen)
            {
                // Con check Tool
                if (buttonnumber == 144)  // ATC
                    if (UC.Getcheckboxstate(true, 78))
                        if (UC.Getbuttonstate(144))
                        {
                            // CheckTool waits and shows several dialogs, so it runs on its own
                            // thread instead of blocking this handler; it starts only when
                            // checkbox 78 is checked and button 144 reads active after the press.
                            new Thread(() =>
                            {
                                CheckTool();
                            }).Start();
                        }



                // Button 3001 toggles M3: when it is on, a press stops the spindle; when it is
                // off, a start is refused while clamp button 3000 is active; otherwise an active
                // M4 on 3002 is stopped first, so both direction buttons are not left on together.
                if (buttonnumber == 3001)   // IN_M3_btn
                {
                    if (UC.Getbuttonstate(3001))
                    {
                        // Cleared here at once; Loop_event turns it back on at the next pass if
                        // LED 50 stays lit.
                        UC.Code("M5");
                        UC.Switchbutton(true, false, 3001);
                    }
                   
                    else
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            // Only OK is shown, and spindle and buttons are left as they were.
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                        }
                        else
                        {
                            if (UC.Getbuttonstate(3002))
                            {
                                UC.Code("M5");
                                UC.Switchbutton(true, false, 3002);
                            }
                          
                            // The button is lit immediately, before LED 50 reflects the start.
                            UC.Code("M3");
                            UC.Switchbutton(true, true, 3001); 
                        }


                    }
                  
                }



                // Mirror of 3001 for M4 on 3002, stopping an active 3001 before starting.
                if (buttonnumber == 3002)   // IN_M4_btn
                {
                    if (UC.Getbuttonstate(3002))
                    {
                        UC.Code("M5");
                        UC.Switchbutton(true, false, 3002);
                    }
                  
                    else
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                        }
                        else
                        {
                            if (UC.Getbuttonstate(3001))
                            {
                                UC.Code("M5");
                                UC.Switchbutton(true, false, 3001);
                            }
                          
                            UC.Code("M4");
                            UC.Switchbutton(true, true, 3002);
                        }
                    }
                }




                if (buttonnumber == 3000)   // ATC CLAMP
                {

                    // A non-numeric profile value makes Convert.ToInt32 throw, and nothing in this
                    // handler catches it.
                    chuckPort = Convert.ToInt32(UC.Readkey("ELMERIA Proto CNC", "chuckPort", "0"));
                    chuckPin = Convert.ToInt32(UC.Readkey("ELMERIA Proto CNC", "chuckPin", "0"));


                    // Pressing an active clamp button switches it off and clears the output pin at
                    // once, with no confirmation.
                    if (UC.Getbuttonstate(3000))
                    {
                        UC.Switchbutton(true, false, 3000);
                        UC.Clroutpin(chuckPort, chuckPin);
                    }
                    else

                    {

                        // Opening is refused while either direction button is on; otherwise the
                        // button lights and the pin is set only after YES, and any other answer
                        // leaves both untouched.
                        if (UC.Getbuttonstate(3001) == true || UC.Getbuttonstate(3002) == true)
                        {
                           
                          
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Mandrino acceso. Impossibile aprire la pinza!", 1);
                          
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                
                                myform.Close();
                            }
                        }

                        else
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(true, true, false, false, "Confermare apertura pinza.",1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.Yes)
                            {
                                myform.Close();

                                UC.Switchbutton(true, true, 3000);


                                UC.Setoutpin(chuckPort, chuckPin);
                            }

                            // No
                            else if (dr == DialogResult.No)
                            {
                                myform.Close();
                            }



                        }

                    }




                }



            }



            // When LED 81 is lit nothing happens; otherwise a warning is shown, and the press
            // itself is not reverted here.
            if (buttonnumber == 128) // AriaON
            {
                if (UC.GetLED(81))
                {

                }


                else
                {


                    System.Media.SystemSounds.Exclamation.Play();
                    myform = new PluginForm(false, false, true, false, "Pressione circuito aria insufficiente", 1);
                    dr = myform.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        myform.Close();
                    }
                }



            }









            if (onscreen == false)
            {

      


                // Button 114 from outside the screen toggles M3 like 3001, but it does not stop an
                // active 3002 first.
                if (buttonnumber == 114)   
                {
                    if (UC.Getbuttonstate(3001))
                    {

                        UC.Code("M5");
                        UC.Switchbutton(true, false, 3001);

                    }
                    else
                    {   

                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            // After the warning, M5 is sent and 3001 cleared even though the start
                            // was refused.
                            UC.Code("M5");
                            UC.Switchbutton(true, false, 3001);
                        }


                        else
                        {
                            UC.Code("M3");
                            UC.Switchbutton(true, true, 3001);
                        }
                    }
                   
                }
            }





        }
        public void Textfieldclick_event(int labelnumber, bool Ismainscreen)
        {

       
      

            if (Ismainscreen)
            {
                if (labelnumber == 1000)
                {

                }


            }

        }


        /// <summary>
        /// Text typed into main-screen field 3000 is written back to 2027, completing the mirror
        /// that Loop_event keeps; text typed into field 1000 is scanned for spindle-start codes.
        /// </summary>
        public void Textfieldtexttyped_event(int labelnumber, bool Ismainscreen, string text)
        {


            if (Ismainscreen)
            {
                if (labelnumber == 3000)
                {
                    UC.Setfieldtext(false, text, 2027);
                    UC.Validatefield(false, 2027);
                }


                if (labelnumber == 1000)
                {
                    // Eight independent substring tests cover M3, M03, M4 and M04 in both cases;
                    // with clamp 3000 active, each match shows a warning and then sends M5. The
                    // tests do not exclude one another: "M3 M4" typed with the clamp active gives
                    // two dialogs and two M5 calls, while "M03 S1000" matches only the M03 test.
                    if (text.Contains("M3"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }


                      
                    }


                    if (text.Contains("M03"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                      
                    }

                    if (text.Contains("m3"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                      
                    }

                    if (text.Contains("m03"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                      
                    }

                    if (text.Contains("m04"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                      
                    }

                    if (text.Contains("m4"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                      
                    }

                    if (text.Contains("M04"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                       
                    }

                    if (text.Contains("M4"))
                    {
                        if (UC.Getbuttonstate(3000) == true)
                        {
                            System.Media.SystemSounds.Exclamation.Play();
                            myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile accendere il mandrino!", 1);
                            dr = myform.ShowDialog();
                            if (dr == DialogResult.OK)
                            {
                                myform.Close();
                            }
                            UC.Code("M5");
                        }
                      
                    }


                }


            }



        }

        /// <summary>
        /// With clamp button 3000 active, a warning is shown and then host button 130 is called;
        /// with the clamp off, nothing happens here.
        /// </summary>
        public void Cyclethreadstart_event()
        {
            if (UC.Getbuttonstate(3000)==true)
            {
                System.Media.SystemSounds.Exclamation.Play();
                myform = new PluginForm(false, false, true, false, "Pinza ATC aperta, non è possibile eseguire il Gcode!", 1);
                dr = myform.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    myform.Close();
                }

                UC.Callbutton(130);
                  
            }

        }


        /// <summary>
        /// Confirms the value shown in main-screen field 897, and on request takes a new value and
        /// runs M500 with it. The first run waits for button 20003 to become active; later runs
        /// wait while LED 25 is lit. The chain is a YES/NO confirm; on NO, a YES/NO offer to change
        /// the value; on YES, an entry dialog whose OK publishes the form and runs M500. Any other
        /// answer ends the chain with nothing sent.
        /// </summary>
        public void CheckTool()
        {
            // Locals, not the shared fields: this runs on its own thread, beside the handlers'
            // dialogs and any other check.
            PluginForm myform;
            DialogResult dr;
            string StrTool;

            if (firstReset)
            {
                // Polls every 200 ms with no timeout, so the thread stays here until 20003 reads
                // active.
                while (UC.Getbuttonstate(20003) == false)
                {
                    Thread.Sleep(200);
                }
                // Field 897 is read when the dialog is built, so the message shows its value at
                // that moment.
                StrTool = " Confermi utensile in mandrino ?  : " + UC.Getfield(true, 897);
                System.Media.SystemSounds.Exclamation.Play();
                myform = new PluginForm(true, true, false, false, StrTool,1);
                dr = myform.ShowDialog();
                if (dr == DialogResult.Yes)
                {
                    myform.Close();
                }

                // No
                else if (dr == DialogResult.No)
                {
                    myform.Close();

                    System.Media.SystemSounds.Exclamation.Play();
                    StrTool = " Modifica il valore : " + UC.Getfield(true, 897);
                    myform = new PluginForm(true, true, false, false, StrTool,1);
                    dr = myform.ShowDialog();

                    // YES Modifica Utensile
                    if (dr == DialogResult.Yes)
                    {
                        myform.Close();

                        System.Media.SystemSounds.Exclamation.Play();

                        // Same message, but image 2 and only OK and the entry box shown; the box
                        // takes at most two characters.
                        myform = new PluginForm(false, false, true, true,  StrTool,2);

                        dr = myform.ShowDialog();
                        if (dr == DialogResult.OK)
                        {
                            // Assigned before the M500 call, so the entry is in place when the
                            // value is requested; the field keeps pointing at this form until a
                            // handler creates another dialog.
                            this.myform = myform; // read by M500 through Informplugin "start"

                            UC.Code("M500");
                            myform.Close();

                        }
                    } // end of YES

                    // NO
                    else if (dr == DialogResult.No)
                    {
                        myform.Close();
                    }

                }
                // Cleared whatever the answers were, so the wait on 20003 applies only to the
                // first completed run.
                firstReset = false;
            }
            else if (firstReset == false)
            {



                // Later runs wait while LED 25 is lit instead, polling the same way; if it is
                // already off, the questions appear at once.
                while (UC.GetLED(25)==true)
                {
                    Thread.Sleep(200);
                }
                StrTool = " Confermi utensile in mandrino ?  : " + UC.Getfield(true, 897);
                System.Media.SystemSounds.Exclamation.Play();
                myform = new PluginForm(true, true, false, false, StrTool, 1);
                dr = myform.ShowDialog();
                if (dr == DialogResult.Yes)
                {
                    myform.Close();
                }

                // No
                else if (dr == DialogResult.No)
                {
                    myform.Close();

                    System.Media.SystemSounds.Exclamation.Play();
                    StrTool = " Modifica il valore : " + UC.Getfield(true, 897);
                    myform = new PluginForm(true, true, false, false, StrTool, 1);
                    dr = myform.ShowDialog();

                    // YES Modifica Utensile
                    if (dr == DialogResult.Yes)
                    {
                        myform.Close();

                        System.Media.SystemSounds.Exclamation.Play();

                        // Same entry dialog and M500 handoff as in the first-run branch.
                        myform = new PluginForm(false, false, true, true, StrTool, 2);

                        dr = myform.ShowDialog();
                        if (dr == DialogResult.OK)
                        {
                            this.myform = myform; // read by M500 through Informplugin "start"

                            UC.Code("M500");
                            myform.Close();

                        }
                    } // end of YES

                    // NO
                    else if (dr == DialogResult.No)
                    {
                        myform.Close();
                    }

                }
            }


         



        }


    }
}
