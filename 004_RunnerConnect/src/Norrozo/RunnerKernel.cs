/*
 * Extends the engine Kernel for the runner application. It holds the program's settings, its
 * patient and machine lists, and the selection state used by the UI, and it drives the single
 * "main" page slot. The constructor registers "page" and "exit" command handlers. Start and
 * GotoMainPage queue page commands, and the "page" handler swaps the page under a lock on
 * VisiblePages, while Tick repaints whatever the pages or UpdateAreas report as changed. Load and
 * Save methods read and write the machine model list, a JSON settings file and the protocol files
 * beside the executable. Measurement logs kept by installed dots are turned into chart points,
 * mapped into screen rectangles or exported as semicolon-separated files, and InstallDot caps how
 * many machine connections may be installed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BeldaLix;
using System.Windows.Forms;
using NorrozoEngine;
using System.Drawing;
using System.Text;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Management;

namespace Norrozo
{
    /// <summary>
    /// Summary description for Kernel.
    /// </summary>
    public class RunnerKernel : Kernel
    {
        /// <summary>
        /// Set on every Tick call. OnCommandPage reads its ClientRectangle and SizeChanged calls
        /// its Refresh, so both rely on Tick having run at least once before they are used.
        /// </summary>
        Form MainForm;
        /// <summary>
        /// Becomes true when the "exit" command is handled. The property setter is private, and
        /// nothing in this class sets the flag back to false.
        /// </summary>
        bool m_exit;
        LanguageDictionary m_dictionary;
        Pazienti m_anagrafica;
        GruppiPazienti m_anagraficaGruppi;
        PatientNotes m_NotePazienti;
        SetupMacchine m_comunicazioni;
        /// <summary>
        /// Replaced by a new collection on each LoadMachineSetup call, so the list always mirrors
        /// the file last read.
        /// </summary>
        ModelliMacchine m_modelli;

        bool m_ricercaMacchine;
        bool m_limite_max_bpm;
        bool m_enableDisconnect;
        string m_unitaDiMisura;
        string m_soundStep;
        string m_Lingua;
        /// <summary>
        /// Range of the Borg scale. LoadSetup falls back to 0 and 10 when a key is missing or does
        /// not parse as an integer.
        /// </summary>
        int m_BorgMin;
        int m_BorgMax;

        /// <summary>
        /// Emptied and refilled by LoadProtocolli, one entry per *.pro file found beside the
        /// executable.
        /// </summary>
        TestProtocolli m_test;
        string m_exportType;
        string m_SetupPassword;
        string m_registrationKey;
        /// <summary>
        /// Upper bound that InstallDot enforces on dots whose names start with "COM" or "TCP". The
        /// constructor sets it to 3.
        /// </summary>
        int m_numConnectableMachines;

        /// <summary>
        /// These selection flags and the values chosen with them are plain state behind public
        /// properties. No method of this class reads them, so their meaning is set by the code that
        /// uses the properties.
        /// </summary>
        bool m_selectTest;
        TestProtocollo m_selectedTest;
        string m_testFilter;
        string m_callbackCommand;

        bool m_printMachine;
        string m_printDot;

        bool m_selectPaziente;
        bool m_freeMachines;
        bool m_freedMachines;
        Paziente m_selectedPaziente;

        bool m_selectedSetupButton;
        bool m_selectedOpenChartButton;
        bool m_selectedOpenPopupMacchineNonFerme;

        bool m_selectGroupToMachine;
        GruppoPazienti m_selectedGroup;

        bool m_notePaziente;
        string m_notePazienteDotName;

        int m_verticalViewSize;

        public bool Exit
        {
            get { return m_exit; }
            private set { m_exit = value; }
        }

        public LanguageDictionary Dictionary
        {
            get { return m_dictionary; }
            set { m_dictionary = value; }
        }

        public Pazienti Anagrafica
        {
            get { return m_anagrafica; }
            set { m_anagrafica = value; }
        }

        public GruppiPazienti AnagraficaGruppi
        {
            get { return m_anagraficaGruppi; }
            set { m_anagraficaGruppi = value; }
        }

        public PatientNotes NotePazienti
        {
            get { return m_NotePazienti; }
            set { m_NotePazienti = value; }
        }

        public SetupMacchine Comunicazioni
        {
            get { return m_comunicazioni; }
            set { m_comunicazioni = value; }
        }

        public ModelliMacchine Modelli
        {
            get { return m_modelli; }
            set { m_modelli = value; }
        }

        public bool RicercaMacchine
        {
            get { return m_ricercaMacchine; }
            set { m_ricercaMacchine = value; }
        }

        public bool LimiteMaxBPM
        {
            get { return m_limite_max_bpm; }
            set { m_limite_max_bpm = value; }
        }

        public bool EnableDisconnect
        {
            get { return m_enableDisconnect; }
            set { m_enableDisconnect = value; }
        }

        public string UnitaDiMisura
        {
            get { return m_unitaDiMisura; }
            set { m_unitaDiMisura = value; }
        }
        
        public string SoundStep
        {
            get { return m_soundStep; }
            set { m_soundStep = value; }
        }

        public string Lingua
        {
            get { return m_Lingua; }
            set { m_Lingua = value; }
        }

        public int BorgMin
        {
            get { return m_BorgMin; }
            set { m_BorgMin = value; }
        }

        public int BorgMax
        {
            get { return m_BorgMax; }
            set { m_BorgMax = value; }
        }

        public TestProtocolli Test
        {
            get { return m_test; }
            set
            {
                m_test = value;
            }
        }

        public string ExportType
        {
            get { return m_exportType; }
            set { m_exportType = value; }
        }

        public string SetupPassword
        {
            get { return m_SetupPassword; }
            set { m_SetupPassword = value; }
        }

        public string RegistrationKey
        {
            get { return m_registrationKey; }
            set { m_registrationKey = value; }
        }

        public int NumConnectableMachines
        {
            get { return m_numConnectableMachines; }
            set { m_numConnectableMachines = value; }
        }

        public bool SelectTest
        {
            get { return m_selectTest; }
            set
            {
                m_selectTest = value;
            }
        }

        public TestProtocollo SelectedTest
        {
            get { return m_selectedTest; }
            set { m_selectedTest = value; }
        }

        public string TestFilter
        {
            get { return m_testFilter; }
            set { m_testFilter = value; }
        }

        public string CallbackCommand
        {
            get { return m_callbackCommand; }
            set { m_callbackCommand = value; }
        }

        public bool PrintMachine
        {
            get { return m_printMachine; }
            set { m_printMachine = value; }
        }

        public string PrintDot
        {
            get { return m_printDot; }
            set { m_printDot = value; }
        }

        public bool SelectPaziente
        {
            get { return m_selectPaziente; }
            set { m_selectPaziente = value; }
        }

        public bool FreeMachines
        {
            get { return m_freeMachines; }
            set { m_freeMachines = value; }
        }

        public bool FreedMachines
        {
            get { return m_freedMachines; }
            set { m_freedMachines = value; }
        }

        public Paziente SelectedPaziente
        {
            get { return m_selectedPaziente; }
            set { m_selectedPaziente = value; }
        }

        public bool SelectedSetupButton
        {
            get { return m_selectedSetupButton; }
            set { m_selectedSetupButton = value; }
        }

        public bool SelectedOpenChartButton
        {
            get { return m_selectedOpenChartButton; }
            set { m_selectedOpenChartButton = value; }
        }

        public bool SelectedOpenPopupMacchineNonFerme
        {
            get { return m_selectedOpenPopupMacchineNonFerme; }
            set { m_selectedOpenPopupMacchineNonFerme = value; }
        }

        public bool SelectGroupToMachine
        {
            get { return m_selectGroupToMachine; }
            set { m_selectGroupToMachine = value; }
        }

        public GruppoPazienti SelectedGroup
        {
            get { return m_selectedGroup; }
            set { m_selectedGroup = value; }
        }

        public bool NotePaziente
        {
            get { return m_notePaziente; }
            set { m_notePaziente = value; }
        }

        public string NotePazienteDotName
        {
            get { return m_notePazienteDotName; }
            set { m_notePazienteDotName = value; }
        }

        public int VerticalViewSize
        {
            get { return m_verticalViewSize; }
            set { m_verticalViewSize = value; }
        }

        /// <summary>
        /// Registers the "page" and "exit" handlers on the MainDot parser and sets the defaults.
        /// LoadSetup may later overwrite these. A key missing from the settings file leaves the
        /// language at "it", the unit at "Km/h" and the export type at "CSV". Automatic machine
        /// search stays on and the machine limit stays at three.
        /// </summary>
        public RunnerKernel()
        {
            MainDot.Parser.Actions.Add(new DotLangAction("page", new CmdDotLangAction(OnCommandPage)));
            MainDot.Parser.Actions.Add(new DotLangAction("exit", new CmdDotLangAction(OnCommandExit)));

            Dictionary = new LanguageDictionary();

            Test = new TestProtocolli();

            ExportType = "CSV";

            SetupPassword = "";

            RicercaMacchine = true;

            NumConnectableMachines = 3;

            Lingua = "it";

            UnitaDiMisura = "Km/h";
        }



        /// <summary>
        /// Loads the machine model list from a semicolon-separated file. If the file is missing, a
        /// default list is written first, so the parsing below always has a file to read.
        /// </summary>
        public void LoadMachineSetup(string fMachinesList)
        {
            if (!File.Exists(fMachinesList))
            {
                string content;
                content = "";
                // A treadmill line holds type, code, name, maximum speed, minimum incline and
                // maximum incline. A bike line holds type, code, name, minimum watts and maximum
                // watts, and each line ends with ";".
                content += "Treadmill;1;MTR;200;0;160;\n";
                content += "Treadmill;2;MTJ;200;0;160;\n";
                content += "Treadmill;3;RUN-7403;250;-30;230;\n";
                content += "Treadmill;4;RUN-7402;250;0;250;\n";
                content += "Treadmill;5;MTR-ET;200;0;160;\n";
                content += "Treadmill;6;MTJ-E;200;0;160;\n";
                content += "Treadmill;7;RUN-7410-R;250;0;300;\n";
                content += "Treadmill;8;RUN-7410-J;250;0;300;\n";
                content += "Treadmill;9;RUN-7410-D;250;0;300;\n";
                content += "Treadmill;10;RUN-7410-M;250;0;300;\n";
                content += "Treadmill;11;RUN-7410-PC;250;0;300;\n";
                content += "Treadmill;12;XR600;250;0;300;\n";
                content += "Treadmill;13;XR600P;250;0;300;\n";
                content += "Treadmill;14;MTR-M;200;0;160;\n";
                content += "Treadmill;15;RUN-7411-J;250;0;200;\n";
                content += "Treadmill;16;RUN-7411-R;250;0;200;\n";
                content += "Treadmill;17;RUN-2011-R;200;0;220;\n";
                content += "Treadmill;18;RUN-2011-J;200;0;220;\n";
                content += "Treadmill;19;RUN-2011-CJ;200;0;220;\n";
                content += "Treadmill;20;RUN-7410-CJ;250;0;300;\n";
                content += "Treadmill;21;RUN-7402-I;250;-30;230;\n";
                content += "Treadmill;22;RUN-7411;250;0;200;\n";
                content += "Treadmill;25;REHARUNNER01;200;0;220;\n";
                content += "Treadmill;26;XR450M;200;0;220;\n";
                content += "Treadmill;27;XR450P;200;0;220;\n";
                content += "Treadmill;28;XR450R;200;0;220;\n";
                content += "Treadmill;29;RUN-2011;200;0;220;\n";
                content += "Treadmill;30;REHARUNNER02;250;0;300;\n";
                content += "Treadmill;31;REHARUNNER02-70;250;0;300;\n";
                content += "Treadmill;32;RUN-7410;250;0;300;\n";
                content += "Treadmill;33;RUN-7410-J-XL;250;0;300;\n";
                content += "Treadmill;34;RUN-7410-R-XL;250;0;300;\n";
                content += "Treadmill;35;XR600M;250;0;300;\n";
                content += "Treadmill;36;RUN-7411;250;0;200;\n";
                content += "Treadmill;37;RUN-7411-PC;250;0;200;\n";
                content += "Treadmill;38;XR600R;250;0;300;\n";
                content += "Treadmill;39;RUN-7410-ELITE;250;0;300;\n";
                content += "Treadmill;40;RUN-7411-ELITE;250;0;200;\n";
                content += "Treadmill;41;RUN-7410T;250;0;300;\n";
                content += "Treadmill;42;RUN-2011T;200;0;220;\n";
                content += "Bike;R 1;bike;0;600;\n";
                content += "Bike;R 2;jogging;0;600;\n";
                content += "Bike;R 3;step;0;600;\n";
                content += "Bike;R 4;step floatting;0;600;\n";
                content += "Bike;R 5;MoviBras;0;600;\n";
                content += "Bike;R 6;RUN-700-T;0;700;\n";
                content += "Bike;R 7;RUN-1400-T;0;1400;\n";
                FilesManagement.WriteContentAsFile(fMachinesList, content);
             }

            // Each call starts from an empty collection, so reloading replaces the models instead
            // of merging them with earlier ones.
            Modelli = new ModelliMacchine();
            string[] lines = FilesManagement.LinesOfFile(fMachinesList);

            foreach (string line in lines)
            {
                string[] items;
                // Any line that does not start with "Treadmill" is parsed as a bike. This includes
                // stray lines that happen to have five or more fields.
                if (line.StartsWith("Treadmill"))
                {
                    items = line.Split(';');
                    // The trailing ";" adds an empty last item, so "Treadmill;1;MTR;200;0;160;"
                    // splits into 7 items and passes this check. Blank or short lines fail the
                    // count and are skipped. Convert.ToInt32 is not guarded, so a non-numeric
                    // field throws out of the method and leaves Modelli only partly filled.
                    if (items.Length >= 6)
                    {
                        Modelli.AddTreadmill(items[1], items[2], Convert.ToInt32(items[3]), Convert.ToInt32(items[4]), Convert.ToInt32(items[5]));
                    }
                }
                else
                {
                    items = line.Split(';');
                    if (items.Length >= 5)
                    {
                        // For the line "Bike;R 6;RUN-700-T;0;700;" this adds code "R 6", name
                        // "RUN-700-T", a minimum of 0 and a maximum of 700.
                        Modelli.AddBike(items[1], items[2], Convert.ToInt32(items[3]), Convert.ToInt32(items[4]));
                    }
                }
            }
        }



        /// <summary>
        /// Writes the models back in the same semicolon layout that LoadMachineSetup parses, so a
        /// save followed by a load gives back the same list. The old file is deleted before the new
        /// content is written.
        /// </summary>
        public void SaveModelMachineToFile(string fMachinesList, ModelliMacchine ListModelli)
        {
            if (File.Exists(fMachinesList))
            {
                File.Delete(fMachinesList);
            }
            string content;
            content = string.Empty;
            foreach (ModelloMacchina item in ListModelli)
            {
                // Only the exact type "Treadmill" keeps the six-field form with speed and incline
                // limits. Every other type is written as a Bike line with watt limits.
                if (item.Type == "Treadmill")
                {
                    content += string.Format("Treadmill;{0};{1};{2};{3};{4};\n", item.Code, item.Name, item.SpeedMax, item.InclineMin, item.InclineMax);
                }
                else
                {
                    content += string.Format("Bike;{0};{1};{2};{3};\n", item.Code, item.Name, item.WattMin, item.WattMax);
                }
            }
            FilesManagement.WriteContentAsFile(fMachinesList, content);
        }



        /// <summary>
        /// Builds a default settings object and appends it to cfgFile. LoadSetup calls this only
        /// when the file does not exist. Keys not written here (auto_search, limite_max_bpm,
        /// enable_disconnect) take their fallback values when LoadSetup reads them.
        /// </summary>
        public void CreaDefaultSetup(string cfgFile)
        {
            string cfgContent;
            cfgContent = "{\n";
            cfgContent += "\"export_type\":\"Print\",\n";
            cfgContent += "\"language\":\"it\",\n";
            cfgContent += "\"unit\":\"Km/h\",\n";
            cfgContent += "\"setup_password\":\"\",\n";
            cfgContent += "\"beep\":\"\",\n";
            cfgContent += "\"borgmin\":\"0\",\n";
            cfgContent += "\"borgmax\":\"10\"\n";
            cfgContent += "};";
            FilesManagement.AppendContentToFile(cfgFile, cfgContent);
        }

        /// <summary>
        /// Each key is read inside its own try, so one missing or malformed entry does not stop the
        /// others. For a missing key the Hashtable indexer returns null and ToString throws. For
        /// language, unit, export type and password the empty catch keeps the current value, and
        /// every later key falls back to a fixed default. If the content cannot be decoded or is
        /// not a JSON object, no setting changes.
        /// </summary>
        public void LoadSetup(string cfgPath)
        {
            if (!File.Exists(cfgPath))
            {
                CreaDefaultSetup(cfgPath);
            }

            try
            {
                bool decodeResult = false;
                object o = JSON.JsonDecode(FilesManagement.ContentOfFile(cfgPath), ref decodeResult);

                if (decodeResult == true && o is Hashtable)
                {
                    Hashtable h = (Hashtable)o;

                    try
                    {
                        Lingua = h["language"].ToString();
                    }
                    catch { }
                    try
                    {
                        UnitaDiMisura = h["unit"].ToString();
                    }
                    catch { }
                    try
                    {
                        ExportType = h["export_type"].ToString();
                    }
                    catch { }
                    try
                    {
                        SetupPassword = h["setup_password"].ToString();
                    }
                    catch { }
                    try
                    {
                        // SaveSetup stores booleans as the strings "True" or "False", which parse
                        // back here. Any other text throws and selects the default.
                        RicercaMacchine = Convert.ToBoolean(h["auto_search"].ToString());
                    }
                    catch
                    {
                        RicercaMacchine = true;
                    }
                    try
                    {
                        LimiteMaxBPM = Convert.ToBoolean(h["limite_max_bpm"].ToString());
                    }
                    catch
                    {
                        LimiteMaxBPM = false;
                    }
                    try
                    {
                        EnableDisconnect = Convert.ToBoolean(h["enable_disconnect"].ToString());
                    }
                    catch
                    {
                        EnableDisconnect = false;
                    }
                    try
                    {
                        // An empty "beep" value, as in the default file, is kept as empty text.
                        // ALARM.WAV is used only when the key is absent or its value cannot be
                        // read.
                        SoundStep = h["beep"].ToString();
                    }
                    catch
                    {
                        SoundStep = "ALARM.WAV";
                    }
                    try
                    {
                        // The value "10" gives 10, while a non-numeric value such as "ten" throws
                        // and selects the fallback of 0.
                        BorgMin = Convert.ToInt32(h["borgmin"].ToString());
                    }
                    catch
                    {
                        BorgMin = 0;
                    }
                    try
                    {
                        BorgMax = Convert.ToInt32(h["borgmax"].ToString());
                    }
                    catch
                    {
                        BorgMax = 10;
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Starts from the object already in the file, so keys this class does not know survive a
        /// save. The ten settings it owns are then overwritten. If the file is missing or cannot be
        /// decoded, a new table is used and only those ten keys are written. Exceptions while
        /// reading or writing are swallowed, so a failed save gives no sign to the caller.
        /// </summary>
        public void SaveSetup(string cfgPath)
        {
            bool decodeResult = false;
            object o = null;
            Hashtable h = null;
            try
            {
                o = JSON.JsonDecode(FilesManagement.ContentOfFile(cfgPath), ref decodeResult);
            }
            catch { }
            try
            {
                if (decodeResult == true && o is Hashtable)
                {
                    h = (Hashtable)o;
                }
                else
                {
                    h = new Hashtable();
                }
                h["language"] = Lingua;
                h["unit"] = UnitaDiMisura;
                h["export_type"] = ExportType;
                h["setup_password"] = SetupPassword;
                // Booleans are stored as "True" or "False" through bool.ToString, matching the
                // Convert.ToBoolean calls in LoadSetup.
                h["auto_search"] = RicercaMacchine.ToString();
                h["beep"] = SoundStep;
                h["borgmin"] = BorgMin.ToString();
                h["borgmax"] = BorgMax.ToString();
                h["limite_max_bpm"] = LimiteMaxBPM.ToString();
                h["enable_disconnect"] = EnableDisconnect.ToString();
                StringBuilder sb = new StringBuilder();
                // Puts a comma before every pair except the first, so the object has no leading or
                // trailing comma.
                bool primaVolta = true;
                sb.Append("{");
                // Keys are written in Hashtable enumeration order, which is not insertion order.
                // The key order in the saved file can therefore differ from the order in the file
                // that was read.
                foreach (string s in h.Keys)
                {
                    sb.Append("");
                    if (primaVolta == false)
                    {
                        sb.Append(",");
                    }
                    else
                    {
                        primaVolta = false;
                    }
                    sb.Append("\n");
                    // Every value is written as a quoted string, numbers and booleans included.
                    // This is the form LoadSetup expects when it calls ToString before converting.
                    sb.Append("  \"" + s + "\":\"" + h[s].ToString() + "\"");
                }
                sb.Append("\n}");
                FilesManagement.WriteContentAsFile(cfgPath, sb.ToString());
            }
            catch { }
        }

        /// <summary>
        /// Reloads Test from every *.pro file in the executable's folder. File names are first
        /// changed so that hyphens become underscores and surrounding spaces are trimmed. The
        /// folder is then listed again, because the renames change the names. Any exception ends
        /// the whole load, leaving Test with whatever was added so far, which may be nothing.
        /// </summary>
        public void LoadProtocolli(string exePath)
        {
            Test.Clear();
            try
            {
                ProtocolliOnCSV iltestsOnCSV = new ProtocolliOnCSV();
                DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(exePath));
                FileInfo[] fileInfos = dir.GetFiles("*.pro");

                for (int i = 0; i < fileInfos.Length; i++)
                {
                    if (fileInfos[i].Name.Contains("-"))
                    {
                        // For example, "Ramp-A.pro" becomes "Ramp_A.pro". If a file with the
                        // target name already exists, MoveTo throws and the outer catch ends the
                        // load.
                        fileInfos[i].MoveTo(Path.Combine(fileInfos[i].DirectoryName, fileInfos[i].Name.Replace("-", "_")));
                    }
                }

                foreach (FileInfo fi in fileInfos)
                {
                    // Compares the name without its extension to its trimmed form. For " Ramp
                    // .pro" the trimmed base "Ramp" differs from " Ramp ", so the file is moved to
                    // "Ramp.pro".
                    if (fi.Name.Replace(fi.Extension, "").Trim() != fi.Name.Replace(fi.Extension, ""))
                    {
                        File.Move(fi.FullName, Path.Combine(fi.DirectoryName, fi.Name.Replace(fi.Extension, "").Trim() + fi.Extension));
                    }
                }

                // Listed again so the loop below opens the files under their new names.
                fileInfos = dir.GetFiles("*.pro");

                foreach (FileInfo fi in fileInfos)
                {
                    TestProtocollo testProtocollo = null;
                    testProtocollo = iltestsOnCSV.LoadFromFile(Path.Combine(fi.DirectoryName, fi.Name));
                    Test.Add(testProtocollo);
                }
            }
            catch { }
        }

        /// <summary>
        /// Replaces the dictionary as a whole. The export methods call Dictionary.Text for column
        /// names and units, so they use the new language from then on.
        /// </summary>
        public void SetLanguage(string fileName)
        {
            Dictionary = new LanguageDictionary(fileName);
        }

        /// <summary>
        /// Queues a page command for the "main" slot with the name "menu" instead of calling
        /// OnCommandPage directly. The switch itself is done by the "page" handler registered in
        /// the constructor.
        /// </summary>
        public void GotoMainPage()
        {
            MainDot.InQueue.Add(DotLangCmdHelper.PageCmd("main", "menu"));
        }

        public override void Draw(System.Drawing.Graphics graphics)
        {
            // Quality and antialiasing are set before base.Draw, so both the base drawing and the
            // main page are drawn with them.
            graphics.CompositingQuality = CompositingQuality.HighQuality;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.TextRenderingHint = TextRenderingHint.AntiAlias;

            base.Draw(graphics);

            if (VisiblePages != null)
            {
                VisiblePages.Draw("main", graphics);
            }
        }

        /// <summary>
        /// A resize is forwarded to the visible pages. Pending update areas are then dropped and
        /// the whole form is refreshed at once, because areas computed for the old size no longer
        /// match.
        /// </summary>
        public override void SizeChanged(Rectangle clientRectangle)
        {
            if (VisiblePages != null)
            {
                VisiblePages.SizeChanged(clientRectangle);
                UpdateAreas.Clear();
                MainForm.Refresh();
            }
        }

        /// <summary>
        /// Ticks every visible page and collects whether anything changed. It then invalidates
        /// either the whole form or each pending update area and forces an immediate paint. A page
        /// whose Tick returns true leads to an Update call even when it queued no update areas.
        /// </summary>
        public override void Tick(Form form)
        {
            base.Tick(form);
            bool changed = false;
            // Captured on each tick, which gives OnCommandPage and SizeChanged a form to size
            // pages against.
            MainForm = form;

            // This is the same lock that OnCommandPage takes while it swaps the page, so a page is
            // never ticked while it is being replaced.
            lock (VisiblePages)
            {
                foreach (string n in VisiblePages.Keys)
                {
                    Page page = (Page)VisiblePages[n];
                    if (null != page)
                    {
                        if (page.Tick() == true)
                        {
                            changed = true;
                        }
                    }
                }
            }

            // A full repaint takes priority, and any individual areas queued in the same tick are
            // cleared below without being invalidated one by one.
            if (UpdateAreas.DrawAll == true)
            {
                form.Invalidate();
                UpdateAreas.DrawAll = false;
                changed = true;
            }
            else if (UpdateAreas.Count > 0)
            {
                for (int i = 0; i < UpdateAreas.Count; i++)
                {
                    Rectangle area = new Rectangle(UpdateAreas[i].X, UpdateAreas[i].Y,
                                                    UpdateAreas[i].Width, UpdateAreas[i].Height);
                    // AutoScrollPosition is negative when the form is scrolled. An area at (0,500)
                    // on a form scrolled down by 200 is therefore invalidated at (0,300) in client
                    // coordinates.
                    area.Offset(form.AutoScrollPosition);
                    form.Invalidate(area);
                }
                changed = true;
            }

            // Areas are cleared only after they have been invalidated. Update then paints the
            // invalid regions right away instead of waiting for the message loop.
            if (changed)
            {
                UpdateAreas.Clear();
                form.Update();
            }
        }

        public override void Start()
        {
            // Queues the splash page for the "main" slot. As with GotoMainPage, the page is
            // created later by OnCommandPage.
            MainDot.InQueue.Add(DotLangCmdHelper.PageCmd("main", "splash"));
        }

        /// <summary>
        /// Mouse input reaches only the page in the "main" slot. Pages stored under any other key
        /// never receive it.
        /// </summary>
        public override void MouseUp(int posX, int posY)
        {
            if (VisiblePages != null)
            {
                if (VisiblePages.Contains("main"))
                {
                    VisiblePages["main"].MouseUp(posX, posY);
                }
            }
        }

        public override void MouseMove(int posX, int posY)
        {
            if (VisiblePages != null)
            {
                if (VisiblePages.Contains("main"))
                {
                    VisiblePages["main"].MouseMove(posX, posY);
                }
            }
        }

        public override void MouseDown(int posX, int posY)
        {
            if (VisiblePages != null)
            {
                if (VisiblePages.Contains("main"))
                {
                    VisiblePages["main"].MouseDown(posX, posY);
                }
            }
        }

        /// <summary>
        /// Handles the "page" command. The name parameter is lower-cased, so "Menu" and "menu"
        /// match, and it selects one of three page types sized to the form's client area. An
        /// unknown name creates nothing and leaves the current page in place. The reply string is
        /// always empty.
        /// </summary>
        protected string OnCommandPage(DotLangCmd cmd)
        {
            StringBuilder sb = new StringBuilder();
            Page newPage = null;

            lock (VisiblePages)
            {
                string name = ((string)cmd.Parameters["name"]).ToLower();

                if (name == "menu")
                {
                    newPage = new MenuPage(this, MainForm.ClientRectangle);
                }
                else if (name == "splash")
                {
                    newPage = new SplashPage(this, MainForm.ClientRectangle);
                }
                else if (name == "stopping")
                {
                    newPage = new StoppingPage(this, MainForm.ClientRectangle);
                }

                if (null != newPage)
                {
                    // The old page is closed before its slot is reassigned, so its cleanup
                    // finishes before the new page runs Init and then Enter. A full repaint is
                    // then requested through DrawAll.
                    Page oldPage = VisiblePages["main"];
                    if (null != oldPage)
                    {
                        oldPage.Close();
                        oldPage = null;
                    }

                    VisiblePages["main"] = newPage;
                    newPage.Init();
                    newPage.Enter();
                    UpdateAreas.DrawAll = true;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Handles the "exit" command by raising the Exit flag. The reply string is always empty.
        /// </summary>
        protected string OnCommandExit(DotLangCmd cmd)
        {
            Exit = true;

            return "";
        }

        /// <summary>
        /// Looks up the dot by name and returns the named trace from its log while holding the
        /// log's lock. It returns null when either the dot or the trace is absent. The cast assumes
        /// that the dot found is a RunnerDotBase.
        /// </summary>
        public Measure GetLoggedMeasure(string traceName, string dotName)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);
            if (null != dot)
            {
                lock (dot.Log)
                {
                    if (dot.Log.Contains(traceName))
                    {
                        return dot.Log[traceName];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a staircase for plotting, with two points per sample and X in seconds since the
        /// trace's first sample. For samples at 0, 2 and 5 s with values 10, 20 and 30 it returns
        /// (0,10), (0,10), (0,20), (2,20), (2,30), (5,30). Each value is drawn over the interval
        /// that ends at its own timestamp.
        /// </summary>
        public PointF[] GetLogPointsStep(string traceName, string dotName)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);
            if (null != dot)
            {
                lock (dot.Log)
                {
                    if (dot.Log.Contains(traceName))
                    {
                        // The array is sized for two points per sample, so an empty trace gives an
                        // empty array rather than null.
                        PointF[] points = new PointF[dot.Log[traceName].Values.Count * 2];
                        float x = (float)0;
                        int ip = 0;
                        for (int iv = 0; iv < dot.Log[traceName].Values.Count; iv++)
                        {
                            points[ip].X = (float)x;
                            points[ip].Y = (float)dot.Log[traceName].Values[iv].Value;
                            ip++;

                            // The second point of each pair moves X to this sample's elapsed time.
                            // The next sample's first point then starts its step from here.
                            x = (float)(dot.Log[traceName].Values[iv].Time - dot.Log[traceName].Values[0].Time).TotalSeconds;
                            points[ip].X = (float)x;
                            points[ip].Y = (float)dot.Log[traceName].Values[iv].Value;
                            ip++;
                        }
                        return points;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns one point per sample, with X lagging one sample behind. Samples at 0, 2 and 5 s
        /// get X values 0, 0 and 2, each paired with its own sample's value. It returns null when
        /// the dot or the trace is missing.
        /// </summary>
        public PointF[] GetLogPoints(string traceName, string dotName)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);
            if (null != dot)
            {
                lock (dot.Log)
                {
                    if (dot.Log.Contains(traceName))
                    {
                        PointF[] points = new PointF[dot.Log[traceName].Values.Count];
                        float x = (float)0;
                        int ip = 0;
                        for (int iv = 0; iv < dot.Log[traceName].Values.Count; iv++)
                        {
                            if (ip < points.Length)
                            {
                                points[ip].X = (float)x;
                                points[ip].Y = (float)dot.Log[traceName].Values[iv].Value;
                                ip++;
                            }

                            x = (float)(dot.Log[traceName].Values[iv].Time - dot.Log[traceName].Values[0].Time).TotalSeconds;
                        }
                        return points;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as the two-argument GetLogPoints, but each Y is multiplied by moltiplicatore. A
        /// factor of 0.1 turns a value of 125 into 12.5.
        /// </summary>
        public PointF[] GetLogPoints(string traceName, string dotName, float moltiplicatore)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);
            if (null != dot)
            {
                lock (dot.Log)
                {
                    if (dot.Log.Contains(traceName))
                    {
                        PointF[] points = new PointF[dot.Log[traceName].Values.Count];
                        float x = (float)0;
                        int ip = 0;
                        for (int iv = 0; iv < dot.Log[traceName].Values.Count; iv++)
                        {
                            if (ip < points.Length)
                            {
                                points[ip].X = (float)x;
                                points[ip].Y = (float)dot.Log[traceName].Values[iv].Value * moltiplicatore;
                                ip++;
                            }

                            x = (float)(dot.Log[traceName].Values[iv].Time - dot.Log[traceName].Values[0].Time).TotalSeconds;
                        }
                        return points;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Fits a world box to the points, widens it by the margin fractions and maps the points
        /// into displayRectangle in place. For Y values from 100 to 150 with marginScaleY 0.1 the
        /// margin is 5, giving a world range of 95 to 155. An empty array leaves the bounds at the
        /// float extremes, and MapPolyline then has no points to move.
        /// </summary>
        public RectangleF MapPolylineAuto(PointF[] points, Rectangle displayRectangle, double marginScaleX, double marginScaleY)
        {
            float maxX = float.MinValue;
            float minX = float.MaxValue;
            float maxY = float.MinValue;
            float minY = float.MaxValue;


            for (int i = 0; i < points.Length; i++)
            {
                //Max and min x
                maxX = Math.Max(maxX, points[i].X);
                minX = Math.Min(minX, points[i].X);

                //Max and min y
                maxY = Math.Max(maxY, points[i].Y);
                minY = Math.Min(minY, points[i].Y);
            } //for i

            float mY, mX;

            // Margins apply only when at least one scale is non-zero. With both at zero the world
            // box fits the data exactly.
            if (marginScaleY != 0 || marginScaleX != 0)
            {
                mY = (float)marginScaleY * (maxY - minY);
                mX = (float)marginScaleX * (maxX - minX);

                // The Y margin is at least 1 unit, so a flat trace with all Y equal still gets a
                // box 2 units high instead of zero height. The X margin has no such floor.
                mY = Math.Max(mY, 1);

                minY = minY - mY;
                maxY = maxY + mY;
                minX = minX - mX;
                maxX = maxX + mX;
            }

            // The box returned to the caller is the exact world range the points were mapped from.
            RectangleF worldCoordinates = new RectangleF(minX, minY, maxX - minX, maxY - minY);
            MapPolyline(points, displayRectangle, worldCoordinates);

            return worldCoordinates;
        }

        /// <summary>
        /// Fits X to the data with an optional margin, while the Y range is fixed by the caller.
        /// With minY 0 and maxY 200, every trace uses the same vertical scale whatever its values.
        /// The points are mapped in place, and the world box is returned.
        /// </summary>
        public RectangleF MapPolylineAutoWidth(PointF[] points, Rectangle displayRectangle, double marginScaleX, double minY, double maxY)
        {
            float maxX = float.MinValue;
            float minX = float.MaxValue;

            for (int i = 0; i < points.Length; i++)
            {
                //Max and min x
                maxX = Math.Max(maxX, points[i].X);
                minX = Math.Min(minX, points[i].X);

            } //for i

            float mX;

            if (marginScaleX != 0)
            {
                mX = (float)marginScaleX * (maxX - minX);
                minX = minX - mX;
                maxX = maxX + mX;
            }

            RectangleF worldCoordinates = new RectangleF(minX, (float)minY, maxX - minX, (float)(maxY - minY));
            MapPolyline(points, displayRectangle, worldCoordinates);

            return worldCoordinates;
        }

        /// <summary>
        /// Maps world coordinates into displayRectangle in place, with Y flipped so that larger
        /// values are drawn higher. For display (10,20,200,100) and world (0,0,50,10), the point
        /// (25,5) becomes X = 25*4+10 = 110 and Y = 5*(-10)+120 = 70.
        /// </summary>
        public void MapPolyline(PointF[] points, Rectangle displayRectangle, RectangleF worldCoordinates)
        {
            float offsetX = displayRectangle.Left;
            // The origin is the bottom-left corner of the display rectangle, because screen Y
            // grows downward.
            float offsetY = displayRectangle.Top + displayRectangle.Height;
            float scaleX, scaleY;

            // A zero world width gives a scale of 0, so every point collapses onto the left edge
            // instead of dividing by zero. Height is handled the same way below.
            if (worldCoordinates.Width != 0)
            {
                scaleX = displayRectangle.Width / worldCoordinates.Width;
            }
            else
            {
                scaleX = 0;
            }

            if (worldCoordinates.Height != 0)
            {
                scaleY = (displayRectangle.Height / worldCoordinates.Height) * -1;
            }
            else
            {
                scaleY = 0;
            }

            for (int i = 0; i < points.Length; i++)
            {
                points[i].X = ((points[i].X - worldCoordinates.X) * scaleX) + offsetX;
                points[i].Y = ((points[i].Y - worldCoordinates.Y) * scaleY) + offsetY;
            }
        }

        /// <summary>
        /// Writes the dot's whole log as semicolon-separated text. The first row holds the
        /// translated trace names, the second row their translated units, then one row per sample
        /// of the driving trace follows. Nothing is written when the dot is missing or its log is
        /// empty.
        /// </summary>
        public void ExportLog(string dotName, string filePath)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);

            if (null != dot)
            {
                // The emptiness check runs before the lock is taken.
                if (dot.Log.Count > 0)
                {
                    lock (dot.Log)
                    {
                        StringBuilder contents = new StringBuilder();
                        string name1 = string.Empty;
                        contents.Append("Time;");
                        // name1 ends up as the last key enumerated. That trace's sample count and
                        // first timestamp drive every row below.
                        foreach (string name in dot.Log.Keys)
                        {
                            // Names go through the Dictionary, and any ";" is replaced with "_",
                            // so a translated name cannot split into extra columns.
                            contents.Append(Dictionary.Text(name).Replace(";", "_"));
                            contents.Append(";");
                            name1 = name;
                        }
                        contents.Append("\n");
                        contents.Append("sec;");
                        foreach (string name in dot.Log.Keys)
                        {
                            contents.Append(Dictionary.Text(dot.Log[name].Udm).Replace(";", "_"));
                            contents.Append(";");
                        }
                        contents.Append("\n");

                        for (int i = 0; i < dot.Log[name1].Values.Count; i++)
                        {
                            // Seconds elapsed since the driving trace's first sample, with one
                            // decimal, and any comma separator turned into a dot. A time of 12.34
                            // s is written as 12.3.
                            contents.Append((dot.Log[name1].Values[i].Time - dot.Log[name1].Values[0].Time).TotalSeconds.ToString("0.0").Replace(",", "."));
                            contents.Append(";");
                            foreach (string name in dot.Log.Keys)
                            {
                                // A shorter trace leaves an empty cell but still gets its ";"
                                // separator, which keeps the columns aligned.
                                if (i < dot.Log[name].Values.Count)
                                {
                                    switch (name)
                                    {
                                        case "VO2Max":
                                            contents.Append(dot.Log[name].Values[i].Value.ToString("0.000").Replace(",", "."));
                                            break;
                                        case "Elevation":
                                            // Elevation is scaled by 0.1, so a stored 25 is
                                            // written as 2.5.
                                            contents.Append((dot.Log[name].Values[i].Value * 0.1).ToString().Replace(",", "."));
                                            break;
                                        default:
                                            contents.Append(dot.Log[name].Values[i].Value.ToString().Replace(",", "."));
                                            break;
                                    }
                                }
                                contents.Append(";");
                            }
                            contents.Append("\n");
                        }
                        FilesManagement.WriteContentAsFile(filePath, contents.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Like ExportLog, except that time is shown as hours:minutes:seconds, Speed and Distance
        /// have their own formats, and rows are buffered so that at most one is written per whole
        /// second.
        /// </summary>
        public void ExportLog2(string dotName, string filePath)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);

            if (null != dot)
            {
                if (dot.Log.Count > 0)
                {
                    lock (dot.Log)
                    {
                        StringBuilder contents = new StringBuilder();
                        string name1 = string.Empty;
                        contents.Append("Time;");
                        foreach (string name in dot.Log.Keys)
                        {
                            contents.Append(Dictionary.Text(name).Replace(";", "_"));
                            contents.Append(";");
                            name1 = name;
                        }
                        contents.Append("\n");
                        contents.Append("hh:mm:ss;");
                        foreach (string name in dot.Log.Keys)
                        {
                            contents.Append(Dictionary.Text(dot.Log[name].Udm).Replace(";", "_"));
                            contents.Append(";");
                        }
                        contents.Append("\n");
                        string contentRiga = string.Empty;
                        double v_corrente = 0;
                        double v_precedente = 0;
                        // Same buffering as in ExportLog3: a row is appended when the
                        // whole-second part of the elapsed time grows, and the final row after the
                        // loop. Of the samples within one second, only the last one survives.
                        for (int i = 0; i < dot.Log[name1].Values.Count; i++)
                        {
                            v_precedente = v_corrente;
                            v_corrente = (dot.Log[name1].Values[i].Time - dot.Log[name1].Values[0].Time).TotalSeconds;
                            if ((int)v_corrente > (int)v_precedente)
                            {
                                contents.Append(contentRiga);
                            }
                            // Splits elapsed seconds into hours, minutes and seconds with
                            // truncation and no zero padding. 3725 s gives "1:2:5".
                            int iTempo = (int)(v_corrente / 3600);
                            int iTempo1 = (int)((v_corrente - (iTempo * 3600)) / 60);
                            int iTempo2 = (int)(v_corrente - (iTempo * 3600) - (iTempo1 * 60));
                            contentRiga = string.Format("{0}:{1}:{2}", iTempo, iTempo1, iTempo2);
                            contentRiga += ";";
                            foreach (string name in dot.Log.Keys)
                            {
                                if (i < dot.Log[name].Values.Count)
                                {
                                    switch (name)
                                    {
                                        case "VO2Max":
                                            contentRiga += dot.Log[name].Values[i].Value.ToString("0.000").Replace(",", ".");
                                            break;
                                        case "Elevation":
                                            contentRiga += (dot.Log[name].Values[i].Value * 0.1).ToString().Replace(",", ".");
                                            break;
                                        case "Speed":
                                            // Speed is scaled by 0.1 and given one decimal, so 123
                                            // is written as 12.3.
                                            contentRiga += (dot.Log[name].Values[i].Value * 0.1).ToString("0.0").Replace(",", ".");
                                            break;
                                        case "Distance":
                                            // "#,###" groups the thousands, and the comma
                                            // replacement turns 12345 into "12.345". A value of 0
                                            // formats as empty text under this pattern.
                                            contentRiga += dot.Log[name].Values[i].Value.ToString("#,###").Replace(",", ".");
                                            break;
                                        default:
                                            contentRiga += dot.Log[name].Values[i].Value.ToString().Replace(",", ".");
                                            break;
                                    }
                                }
                                contentRiga += ";";
                            }
                            contentRiga += "\n";
                        }
                        contents.Append(contentRiga);
                        FilesManagement.WriteContentAsFile(filePath, contents.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the path that ExportLog3 writes: the TestCSV folder beside the executable, with
        /// a name made from the patient ID, the patient name and the test start time. The file is
        /// opened through the shell's association for .csv. Nothing happens if the file does not
        /// exist yet.
        /// </summary>
        public void OpenCSV(string dotName)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);

            if (null != dot)
            {
                if (dot.Log.Count > 0)
                {
                    lock (dot.Log)
                    {
                        string id = dot.Variables.StringVariable("PatientID");
                        string patientName = dot.Variables.StringVariable("PatientName");
                        string DirNameTestCSV = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
                        // The date and time parts are zero-padded, so hour 9 and minute 7 appear
                        // as "09" and "07" in the name.
                        string filePath = Path.Combine(DirNameTestCSV, string.Format("{0:D4}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}-{6:D2}-{7:D2}.csv", id, patientName, dot.StartTime.Year, dot.StartTime.Month, dot.StartTime.Day, dot.StartTime.Hour, dot.StartTime.Minute, dot.StartTime.Second));
                        if (File.Exists(filePath))
                        {
                            Process.Start(filePath);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports the log with one row per value of the TimeSecReg trace, adding the text of any
        /// patient note marked in the Note trace. The result is written to the TestCSV path derived
        /// from the patient and start time, and any existing file there is first copied to a ".old"
        /// backup.
        /// </summary>
        public void ExportLog3(string dotName, string filePath)
        {
            RunnerDotBase dot = (RunnerDotBase)InstalledDots.Find(dotName);

            if (null != dot)
            {
                if (dot.Log.Count > 0)
                {
                    lock (dot.Log)
                    {
                        StringBuilder contents = new StringBuilder();

                        //>>>Ciclo for per titoli e UdM
                        foreach (string name in dot.Log.Keys)
                        {
                            // The TimeSecReg trace becomes the "Time" column with units
                            // "hh:mm:ss". Every other trace keeps its translated name and unit.
                            if (name.Contains("TimeSecReg"))
                            {
                                contents.Append(string.Format("Time;"));
                            }
                            else
                            {
                                contents.Append(Dictionary.Text(name).Replace(";", "_"));
                                contents.Append(";");
                            }
                        }
                        contents.Append("\n");

                        foreach (string name in dot.Log.Keys)
                        {
                            if (name.Contains("TimeSecReg"))
                            {
                                contents.Append(string.Format("hh:mm:ss;"));
                            }
                            else
                            {
                                contents.Append(Dictionary.Text(dot.Log[name].Udm).Replace(";", "_"));
                                contents.Append(";");
                            }
                        }
                        contents.Append("\n");
                        //<<<Ciclo for per titoli e UdM

                        string contentRiga = string.Empty;
                        double v_corrente = 0;
                        double v_precedente = 0;
                        string Vpasso = "0.0";
                        string Vpasso_save = "0.0";
                        string mystringa_nota = string.Empty;


                        // Rows are driven by the "TimeSecReg" trace, so a log without that key
                        // makes this indexer throw. Each row is held back in contentRiga and
                        // appended once the next sample shows a larger TimeSecReg value; the last
                        // one is appended after the loop.
                        for (int i = 0; i < dot.Log["TimeSecReg"].Values.Count; i++)
                        {
                            v_precedente = v_corrente;
                            v_corrente = dot.Log["TimeSecReg"].Values[i].Value;
                            // For an equal or smaller value, the else branch discards the held
                            // row. Of several samples sharing one TimeSecReg value, only the last
                            // is written.
                            if (v_corrente > v_precedente)
                            {
                                contents.Append(contentRiga);
                                contentRiga = string.Empty;
                                mystringa_nota = string.Empty;
                                // Remembers the note marker as it stood when the previous row
                                // closed. A marker still present in later samples is then not
                                // written again.
                                Vpasso_save = Vpasso;
                            }
                            else
                            {
                                contentRiga = string.Empty;
                            }
                            foreach (string name in dot.Log.Keys)
                            {
                                if (i < dot.Log[name].Values.Count)
                                {
                                    switch (name)
                                    {
                                        case "TimeSecReg":
                                            // TimeSecReg holds seconds, which the double overload
                                            // renders without padding. A value of 75 becomes
                                            // "0:1:15".
                                            contentRiga += GetFormattedTime(dot.Log[name].Values[i].Value);
                                            break;

                                        case "VO2Max":
                                            contentRiga += dot.Log[name].Values[i].Value.ToString("0.000").Replace(",", ".");
                                            break;

                                        case "Elevation":
                                            contentRiga += (dot.Log[name].Values[i].Value * 0.1).ToString().Replace(",", ".");
                                            break;

                                        case "Speed":
                                            contentRiga += (dot.Log[name].Values[i].Value * 0.1).ToString("0.0").Replace(",", ".");
                                            break;

                                        case "METs":
                                            contentRiga += dot.Log[name].Values[i].Value.ToString("0.000").Replace(",", ".");
                                            break;

                                        case "Distance":
                                            contentRiga += dot.Log[name].Values[i].Value.ToString("0.000").Replace(",", ".");
                                            break;

                                        case "Work":
                                            contentRiga += dot.Log[name].Values[i].Value.ToString("0.0").Replace(",", ".");
                                            break;

                                        case "Note":
                                            // The marker is formatted to one decimal. "0.0", or
                                            // the marker already saved at the last row change,
                                            // adds no text.
                                            Vpasso = dot.Log[name].Values[i].Value.ToString("0.0").Replace(",", ".");
                                            if ((Vpasso != "0.0") &&
                                                (Vpasso != Vpasso_save))
                                            {
                                                // The id and date obtained from the marker together
                                                // select the note in NotePazienti. Any failure in
                                                // the lookup leaves the text empty.
                                                string id_nota_paziente = PatientNote.GetNotaIdFromSegnaPostoNota(Vpasso);
                                                DateTime nota_paziente = PatientNote.GetNotaDataFromSegnaPostoNota(Vpasso);
                                                string nota = string.Empty;
                                                try
                                                {
                                                    nota = NotePazienti.GetFromIdDate(id_nota_paziente, nota_paziente).TestoNota;
                                                }
                                                catch { }
                                                // An empty lookup result keeps any note already
                                                // found within the same row, so the cell repeats
                                                // that note instead of going blank.
                                                if (nota != "")
                                                {
                                                    mystringa_nota = nota;
                                                }
                                                contentRiga += mystringa_nota;
                                            }
                                            break;

                                        default:
                                            contentRiga += dot.Log[name].Values[i].Value.ToString().Replace(",", ".");
                                            break;
                                    }
                                }
                                contentRiga += ";";
                            }
                            contentRiga += "\n";
                        }
                        contents.Append(contentRiga);

                        string id = dot.Variables.StringVariable("PatientID");
                        string patientName = dot.Variables.StringVariable("PatientName");
                        string DirNameTestCSV = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "TestCSV");
                        // The output path is rebuilt from the patient ID, the patient name and the
                        // dot's start time. The file therefore always goes to TestCSV beside the
                        // executable, whatever filePath argument was passed in.
                        filePath = Path.Combine(DirNameTestCSV, string.Format("{0:D4}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}-{6:D2}-{7:D2}.csv", id, patientName, dot.StartTime.Year, dot.StartTime.Month, dot.StartTime.Day, dot.StartTime.Hour, dot.StartTime.Minute, dot.StartTime.Second));
                        if (File.Exists(filePath))
                        {
                            // The backup is overwritten each time, so only the version of the file
                            // just before this export is kept.
                            File.Copy(filePath, filePath + ".old", true);
                        }
                        FilesManagement.WriteContentAsFile(filePath, contents.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Formats the time of day without zero padding, so 9:05:03 becomes "9:5:3".
        /// </summary>
        private string GetFormattedTime(DateTime mt)
        {
            return string.Format("{0}:{1}:{2}", mt.Hour, mt.Minute, mt.Second);
        }

        /// <summary>
        /// Truncates each part, so 3725.9 s gives 1 hour, (125.9/60) = 2 minutes and 5 seconds,
        /// which is "1:2:5".
        /// </summary>
        public string GetFormattedTime(double t)
        {
            int iTempo = (int)(t / 3600);
            int iTempo1 = (int)((t - (iTempo * 3600)) / 60);
            int iTempo2 = (int)(t - (iTempo * 3600) - (iTempo1 * 60));
            return string.Format("{0}:{1}:{2}", iTempo, iTempo1, iTempo2);
        }

        /// <summary>
        /// Dots whose names start with "COM" or "TCP" count as machine connections. Once their
        /// number reaches NumConnectableMachines, a new one is refused with false and never reaches
        /// the base kernel. With the default limit of 3, a fourth "COM" dot is rejected. Every
        /// other dot is passed on to base.InstallDot.
        /// </summary>
        public override bool InstallDot(Dot newDot)
        {
            if ((newDot.Name.StartsWith("COM")) || (newDot.Name.StartsWith("TCP")))
            {
                if (CountMachineDots() >= NumConnectableMachines)
                    return false;
            }
            return base.InstallDot(newDot);
        }

        /// <summary>
        /// Counts the installed dots that use the same "COM" or "TCP" name prefixes that InstallDot
        /// checks.
        /// </summary>
        private int CountMachineDots()
        {
            int count = 0;
            foreach (Dot d in InstalledDots)
            {
                if ((d.Name.StartsWith("COM")) || (d.Name.StartsWith("TCP")))
                {
                    count++;
                }
            }
            return count;
        }

    } //class RunnerKernel
}
