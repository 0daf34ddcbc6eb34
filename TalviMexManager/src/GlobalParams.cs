/*
 * Holds the manager's process-wide state as static members: number-format and display settings,
 * the language string tables, the unit definitions, the built-in functions and variables, the
 * plugins, and facts about the environment that are detected on first use. Start-up has a required
 * order. LoadAvailableLanguages reads only the header of each language file to fill
 * AvailableLanguages. SetLanguage then fully loads one file into the String* arrays. Only after
 * that can InitUnits, BuiltInVariables and BuiltInFunctions run, since they index StringsGUI,
 * StringsToolTip and StringsFunctionsDescription. Paths, DPI, OS, platform and scroll-bar width
 * are computed lazily and cached in private fields; a zero, null or NotDefined value means the
 * value has not been computed yet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace TalviMex.Manager
{
    /// <summary>
    /// Application-wide parameters and global services.
    /// </summary>
    public class GlobalParams
    {
        /// <summary>
        /// SettingsDirectory calls this native import and reads the folder path that it writes into
        /// the caller's StringBuilder.
        /// </summary>
        [DllImport("coredll", EntryPoint = "SHGetSpecialFolderPath", SetLastError = true)]
        public static extern bool SHGetSpecialFolderPath(IntPtr hWnd, StringBuilder lpszPath, int nFolder, bool fCreate);
        /// <summary>
        /// Uses the Unicode entry point, so the StringBuilder receives UTF-16 text. Platform calls
        /// it to read the device platform name and treats a zero return as failure.
        /// </summary>
        [DllImport("coredll.dll", EntryPoint = "SystemParametersInfoW", CharSet=CharSet.Unicode)]
        private static extern int SystemParametersInfo(uint uiAction, uint uiParam, StringBuilder pvParam, uint fWinIni);
        /// <summary>
        /// Holds each distinct lang attribute of the data elements in the units file. InitUnits
        /// adds to it without clearing it, so repeated calls keep earlier entries.
        /// </summary>
        public static List<string> AvailableUnitsLanguages = new List<string>();
        /// <summary>
        /// These are the lazy caches behind BuiltInVariables and BuiltInFunctions. Null means the
        /// table has not been built yet.
        /// </summary>
        private static object[,] builtInVariables;
        private static TermInfo[] builtInFunctions;
        /// <summary>
        /// These are message keys, not text. Index 0 is thrown by the language loaders, and index 2
        /// is the prompt that Platform shows when it cannot tell the device type.
        /// </summary>
        public static string[] FatalErrors = new string[] { "internal__LanguageFailure", "internal__ColorFailure", 
            "internal__DeviceFailure", "internal__UnitDefinitionFailure" };
        /// <summary>
        /// A full ParseLanguage fills these arrays, and each one is sized by the count on its "$$"
        /// line in the language file. Other members read them by fixed index, so an index past the
        /// loaded length throws IndexOutOfRangeException.
        /// </summary>
        public static string[] StringsGUI;
        public static string[] StringsErrors;
        public static string[] StringsFunctionsDescription;
        public static string[] StringsMathBookContent;
        public static string[] StringsToolTip;
        /// <summary>
        /// Has one row per readable language file: column 0 is the three-letter code and column 1
        /// is the full name, in file-listing order. LoadAvailableLanguages builds it and
        /// SetLanguage searches it.
        /// </summary>
        public static string[,] AvailableLanguages;
        public static readonly DateTime ReleaseDate = new DateTime(2012, 9, 1);
        public static readonly AssemblyInfo Info = new AssemblyInfo("TalviMex Manager", new Version(0, 90), new Guid("a37cba83-b69c-4c71-9992-55ff666763bd"));
        /// <summary>
        /// These are the two naming schemes. addFunctionEuro ties each function's first name to
        /// namingWorld and its second name to namingEuro, and ParseLanguage picks one of the two
        /// for CurrentNamingType.
        /// </summary>
        public static Guid namingWorld = new Guid("484D5AED-D73F-464F-A9BB-CF93AF150B14");
        public static Guid namingEuro = new Guid("033F447F-B1FA-4061-A568-59FAA1F567A5");
        /// <summary>
        /// ParseLanguage sets these from the first two lines of the last language file whose header
        /// it read, including header-only reads. After LoadAvailableLanguages they therefore
        /// describe the last listed file that could be read, until SetLanguage loads another one.
        /// </summary>
        public static string CurLang3Letter = string.Empty;
        public static string CurLangFull = string.Empty;
        public static string SessionLogin = "demo_user";
        public static string SessionHost = "session.example";
        public static int DecimalPlaces = 4;
        public static int ExponentialThreshold = 5;
        public static int FontHeight = 10;
        public static int IntegralAccuracy = 100;
        public static int SolveFromPoint = -20;
        public static int SolveToPoint = 20;
        public static int CanvasGridSize = 9;
        public static int InterfaceLanguage = 0;
        /// <summary>
        /// Formats 0.5 in the current culture and trims the leading 0 and the trailing 5, which
        /// leaves the decimal separator: "0.5" gives '.' and "0,5" gives ','. Convert.ToChar throws
        /// if more or fewer than one character is left. Static initializers run in textual order,
        /// so this field must stay above every field that reads it.
        /// </summary>
        public static char DecimalSymbolSystem = System.Convert.ToChar(System.Convert.ToString(0.5).TrimStart('0').TrimEnd('5'));
        /// <summary>
        /// When decimals use ',', arguments are separated by ';' so the two symbols cannot clash.
        /// Otherwise ',' is used.
        /// </summary>
        public static char ArgumentsSeparatorSystem = DecimalSymbolSystem == '.' ? ',' : ';';
        public static char DecimalSymbolStandard = '.';
        public static char ArgumentsSeparatorStandard = ',';
        /// <summary>
        /// These start as the system pair. The Standard pair above is the fixed '.' and ','
        /// alternative.
        /// </summary>
        public static char CurrentDecimalSymbol = DecimalSymbolSystem;
        public static char CurrentArgumentsSeparator = ArgumentsSeparatorSystem;
        public static FractionsType FractionsTypeNumeric = FractionsType.Decimal;
        public static AnswerType ansType_ISO = AnswerType.Single;
        public static SysSettings SystemItemsType = SysSettings.None;
        public static Color[] ControlColors = new Color[] { SystemColors.WindowText, SystemColors.HighlightText, SystemColors.Window, SystemColors.Highlight, Color.Red };
        public static bool IsSmoothGraphics = false;
        public static bool IsAutoReCalc = true;
        public static bool IsAltKeyPressed = false;
        public static bool IsCtrlKeyPressed = false;
        public static bool IsShiftKeyPressed = false;
        public static bool IsDynamicAssistance = true;
        public static bool IsSmoothMoving = true;
        public static bool IsWebApplication = false;
        public static OptimizationType DefinitionOptimization = OptimizationType.Symbolic;
        /// <summary>
        /// LoadPlugins replaces this list. NamingType and DisposePlugins walk through it.
        /// </summary>
        public static List<PluginInfo> Plugins = new List<PluginInfo>();
        public static string PluginsFolder = "plugins";
        public static string PluginsFilter = "*.dll";
        public static string PluginInterfaceName = typeof(IPlugin).AssemblyQualifiedName;
        /// <summary>
        /// Names of the functions in the order of <see cref="Function"/>'s indices.
        /// </summary>
        public static string[] StringsFunctions = new string[] { Functions.Diff, Functions.Graph, Functions.Expand, Functions.Ln, Functions.Sh, Functions.Ch, Functions.Th, Functions.Cth, Functions.Sech, Functions.CosecH, Functions.Arsh, Functions.Arch, Functions.Arth, Functions.Arcth, Functions.Sign, Functions.Arcsin, Functions.Arccos, Functions.Arctg, Functions.Arcctg, Functions.Sin, Functions.Cos, Functions.Tg, Functions.Ctg, Functions.Sec, Functions.Cosec, Functions.Lg, Functions.Log, Functions.Perc, Functions.Sqrt, Functions.Nthroot, Functions.Tr, Functions.Abs, Functions.Det, Functions.Rank, Functions.Invert, Functions.Transpose, Functions.Arg, Functions.Vminor, Functions.Minor, Functions.Alg, Functions.Mat, Functions.Sys, Functions.Arcsec, Functions.Arccosec, Functions.Int, Functions.A2t, Functions.Row, Functions.Col, Functions.El, Functions.Rows, Functions.Cols, Functions.Xy2pol, Functions.Pol2xy, Functions.Sum, Functions.Product, Functions.Re, Functions.Im, Functions.Polyroots, Functions.Exp, Functions.Max, Functions.Min, Functions.Submatrix, Functions.Eigenvals, Functions.Trunc, Functions.Round, Functions.Mod, Functions.Identity, Functions.Length, Functions.If, Functions.Random, Functions.Solve, Functions.For, Functions.Switch, Functions.While, Functions.Line, Functions.Matrix, Functions.Lim, Functions.WFile, Functions.RFile, Functions.DFile, Functions.Range, Functions.Gamma, Functions.Numden, Functions.Stack, Functions.Diag, Functions.Augment, Functions.Eval, Functions.Linterp, Functions.Cinterp, Functions.Ainterp, Functions.NormI, Functions.Norm1, Functions.NormE, Functions.Sort, Functions.RSort, Functions.CSort, Functions.Reverse };
        /// <summary>
        /// Key panels (PriteLor TabsControl, BmpButton): the sub-folder of ApplicationPath that holds
        /// panel/ and img/ (empty, or ending with a separator) and the title bar and key look that
        /// the last loaded panel file sets.
        /// </summary>
        public static string pth = string.Empty;
        public static int TabPanelTitleHeight;
        public static int titleF;
        public static Color titleC, titleFC, buttonL;
        public static Bitmap ttlLeft, ttlCenter, ttlRight;
        public static Bitmap[] toolBt;
        /// <summary>
        /// A control that is never shown. ScreenDpi creates a Graphics from it to read the display
        /// DPI without needing a form.
        /// </summary>
        private static System.Windows.Forms.Control controlClone = new System.Windows.Forms.Control();
        /// <summary>
        /// The private fields from here on are caches for the lazy properties below. While a field
        /// still holds 0, null or NotDefined, the next get computes the value again.
        /// </summary>
        private static int scrollBarWidth = 0;
        private static Guid currentNamingType;
        /// <summary>
        /// These read ArgumentsSeparatorSystem and DecimalSymbolSystem, which are initialized
        /// earlier in the class, so ArgumentsSeparator and DecimalSymbol start out as the system
        /// pair.
        /// </summary>
        private static char argumentsSeparator = GlobalParams.ArgumentsSeparatorSystem;
        private static char decimalSymbol = GlobalParams.DecimalSymbolSystem;
        private static string applicationPath = null;
        private static string settingsDirectory = null;
        private static double screenDpi = 0;
        private static double screenResolutionFactor = 0;
        private static OSType operatingSystem = OSType.NotDefined;
        private static PlatformType platform = PlatformType.NotDefined;
        /// <summary>
        /// ParseLanguage sets this public field. It is separate from currentNamingType behind
        /// NamingType, so assigning it changes no TermInfo.
        /// </summary>
        public static Guid CurrentNamingType;
        /// <summary>
        /// Parses a section's type attribute into UnitSections, ignoring case. Enum.Parse throws
        /// ArgumentException on a name it does not know, and InitUnits does not catch that
        /// exception.
        /// </summary>
        private static UnitSections getUnitSection(string str)
        {
            return (UnitSections)Enum.Parse(typeof(UnitSections), str, true);
        }
		/// <summary>
		/// AppendToLog switches this on itself, so the first log call also enables every
		/// Debug-guarded log call in the class.
		/// </summary>
		public static bool Debug = false;
		/// <summary>
		/// Path of the log file. AppendToLog fills it on first use when it is empty.
		/// </summary>
		public static string DebugPath = string.Empty;
		/// <summary>
		/// Three-letter lower-case code that selects which lang&lt;code&gt; nodes InitUnits reads.
		/// InitUnits sets it only when it is null or empty, so a value assigned beforehand wins.
		/// </summary>
		private static string currentUnitsLanguage;
		public static string CurrentUnitsLanguage
		{
			get { return currentUnitsLanguage; }
			set { currentUnitsLanguage = value; }
		}
		/// <summary>
		/// Uses config/units.xml under ApplicationPath.
		/// </summary>
		public static void InitUnits()
		{
			InitUnits(ApplicationPath + "config" + Path.DirectorySeparatorChar + "units.xml");
		}
        /// <summary>
        /// Rebuilds both unit dictionaries from the XML file. It needs StringsGUI when a section
        /// name is numeric and CurLang3Letter for the default units language, so a language must
        /// already be loaded. Load errors, missing required attributes, unknown section types and
        /// duplicate unit names all throw out of this method.
        /// </summary>
        public static void InitUnits(string path)
        {
            // Fresh dictionaries are created on every call, so units from an earlier load do not
            // survive a reload.
            BuiltInUnitsLinear = new Dictionary<string, UnitDefinition>();
            BuiltInUnitsNonLinear = new Dictionary<string, UnitDefinition>();

            var document = new XmlDocument();
            document.Load(path);
            
            // First pass: collects each distinct lang attribute of the data elements. Data
            // elements without one add nothing.
            for (var nodeIndex = 0; nodeIndex < document.GetElementsByTagName("data").Count; nodeIndex++)
            {
                var basicNode = document.GetElementsByTagName("data")[nodeIndex];
                if (basicNode.Attributes["lang"] != null)
                {
                    var basicLanguage = basicNode.Attributes["lang"].Value;
                    if (!AvailableUnitsLanguages.Contains(basicLanguage))
                    {
                        AvailableUnitsLanguages.Add(basicLanguage);
                    }
                }
            }

            // Defaults the units language to the interface language when the units file lists it,
            // and to "eng" otherwise. For example, CurLang3Letter "DEU" becomes "deu" if some data
            // element has lang="deu".
            if (string.IsNullOrEmpty(CurrentUnitsLanguage))
            {
				if (AvailableUnitsLanguages.Contains(GlobalParams.CurLang3Letter.ToLower()))
				{
				    CurrentUnitsLanguage = GlobalParams.CurLang3Letter.ToLower();
				}
				else
				{
					CurrentUnitsLanguage = "eng";
				}
            }            
            
            // Second pass: each section element yields one unit definition per name node. A
            // section with a tosi attribute fills the linear dictionary, and any other section
            // fills the non-linear one.
            for (var index = 0; index < document.GetElementsByTagName("section").Count; index++)
            {
                var basicNode = document.GetElementsByTagName("section")[index];
                var name = basicNode.Attributes["name"].Value;
                var type = basicNode.Attributes["type"].Value;
                // A section name that starts with a digit is an index into StringsGUI, so "120" is
                // replaced by StringsGUI[120]. A name such as "12a" makes Convert.ToInt32 throw
                // FormatException.
                if (name.Length > 0 && char.IsDigit(name[0]))
                {
                    name = StringsGUI[Convert.ToInt32(name)];
                }
                // Only the exact text "true" marks a default section.
                var isDefaultSection = basicNode.Attributes["isdefaultsectionname"] != null && basicNode.Attributes["isdefaultsectionname"].Value == "true";
                var needSaveDefaultSectionName = isDefaultSection;
                UnitDefinition unitDefinition = null;

                // The names children hold the built-in unit names and the lang<code> children hold
                // translated ones; for example, it selects langdeu when CurrentUnitsLanguage is
                // "deu".
                var namesNodes = basicNode.SelectNodes("names");
                var langNodes = basicNode.SelectNodes("lang" + CurrentUnitsLanguage);
                var hasCurrentLang = langNodes.Count > 0;
                var defNames = new string[0];
                // When a translation exists and the language is not eng, the translated nodes
                // supply the unit names and defNames keeps the built-in names in order. Otherwise
                // the built-in nodes supply the names and defNames stays empty.
                if (hasCurrentLang && CurrentUnitsLanguage != "eng")
                {
                    defNames = new string[namesNodes.Count];
                    for (var i = 0; i < namesNodes.Count; i++)
                    {
                        // Each names node must carry a name attribute; a missing one throws
                        // NullReferenceException.
                        defNames[i] = namesNodes[i].Attributes[@"name"].Value;
                    }
                }
                else
                {
                    langNodes = namesNodes;
                }

                // A tosi attribute makes the section linear, and its value goes to the
                // UnitDefinition constructor together with each unit name.
                if (basicNode.Attributes["tosi"] != null)
                {
                    var tosi = basicNode.Attributes["tosi"].Value;
                    var basicName = string.Empty;
                    foreach (XmlNode node in langNodes)
                    {
                        // In a default section with an empty tosi, the first unit keeps the empty
                        // tosi and the save flag set. Every later unit takes the first unit's name
                        // as its tosi, with the flag off. For names m, km and cm this gives ("",
                        // true), ("m", false) and ("m", false). The test runs before basicName is
                        // overwritten, so it sees the previous node's name.
                        if (isDefaultSection && !string.IsNullOrEmpty(basicName) && string.IsNullOrEmpty(tosi))
                        {
                            tosi = basicName;
                            needSaveDefaultSectionName = false;
                        }
                        basicName = node.Attributes["name"].Value;

                        unitDefinition = new UnitDefinition(basicName, tosi, name, getUnitSection(type), needSaveDefaultSectionName);
                        unitDefinition.DefaultNames = defNames;
                        // Dictionary.Add throws ArgumentException when two linear units share a
                        // name, even when they come from different sections.
                        BuiltInUnitsLinear.Add(basicName, unitDefinition);
                    }
                    // A linear section ends here and is never also added as non-linear.
                    continue;
                }

                // Non-linear units need both a formulato and a formulafrom attribute; a missing
                // one makes .Value throw NullReferenceException.
                foreach (XmlNode node in langNodes)
                {
	                // Each unit takes its name from its node and both formulas from the section,
	                // so every name in a non-linear section shares the same pair of formulas.
	                var currentBasicName = node.Attributes["name"].Value;
	                var formula = basicNode.Attributes["formulato"].Value;
	                var reverseFormula = basicNode.Attributes["formulafrom"].Value;

					unitDefinition = new UnitDefinition(currentBasicName, formula, reverseFormula, name, getUnitSection(type));
					unitDefinition.DefaultNames = defNames;
					BuiltInUnitsNonLinear.Add(currentBasicName, unitDefinition);                    
                }
            }
			// Runs only after every section has been added. Operand terms whose text starts with
			// '[' are rewritten in place through UnitDefinition.GetCurrentUnitName. Linear units
			// with a null Relation are skipped, and an operand with empty text makes Text[0]
			// throw.
			foreach (KeyValuePair<string, UnitDefinition> pair in BuiltInUnitsLinear)
			{
				if (pair.Value.Relation != null)
				{
					foreach (Term term in pair.Value.Relation)
					{
						if (term.Type == TermType.Operand && term.Text[0] == '[')
						{
							term.Text = UnitDefinition.GetCurrentUnitName(term.Text);
						}
					}
				}
			}
			// Applies the same rewrite to both formula directions of each non-linear unit.
			foreach (KeyValuePair<string, UnitDefinition> pair in BuiltInUnitsNonLinear)
			{
				foreach (Term term in pair.Value.ConvertFrom)
				{
					if (term.Type == TermType.Operand && term.Text[0] == '[')
					{
						term.Text = UnitDefinition.GetCurrentUnitName(term.Text);
					}
				}

				foreach (Term term in pair.Value.ConvertTo)
				{
					if (term.Type == TermType.Operand && term.Text[0] == '[')
					{
						term.Text = UnitDefinition.GetCurrentUnitName(term.Text);
					}
				}
			}
        }
		/// <summary>
		/// These unit tables are keyed by the unit names read from the chosen language nodes, and
		/// InitUnits replaces both tables as a whole.
		/// </summary>
		private static Dictionary<string, UnitDefinition> builtInUnitsNonLinear;
        public static Dictionary<string, UnitDefinition> BuiltInUnitsNonLinear
        {
			get { return builtInUnitsNonLinear; }
			set { builtInUnitsNonLinear = value; }
        }

		private static Dictionary<string, UnitDefinition> builtInUnitsLinear;
        public static Dictionary<string, UnitDefinition> BuiltInUnitsLinear
        {
			get { return builtInUnitsLinear; }
			set { builtInUnitsLinear = value; }
        }

        /// <summary>
        /// Built once on the first get, as rows of name, tooltip text and term list. The tooltip
        /// texts come from StringsToolTip at indices 125, 42 and 43, so a language must be loaded
        /// before the first get. Later language switches do not refresh the cached rows.
        /// </summary>
        public static object[,] BuiltInVariables
        {
            get
            {
                if (builtInVariables == null)
                {
                    // Each row holds the variable name, its tooltip and a Term array. The Term
                    // constructor arguments are used exactly as written.
                    builtInVariables = new object[3, 3]{
                        { "%i", StringsToolTip[125], new Term[] { new Term("i", TermType.Operand, 0) } },
                        { "%e", StringsToolTip[42], new Term[] { new Term("e", TermType.Operand, 0) } },
                        { "π", StringsToolTip[43], new Term[] { new Term("πi", TermType.Operand, 0), new Term("1/2", TermType.Operator, 1), new Term(Functions.Sqrt, TermType.Function, 1) } },
                    };
                }
                return builtInVariables;
            }
        }

        /// <summary>
        /// Adds one function entry whose description is StringsFunctionsDescription[nameCode]. The
        /// argument list is empty for functions registered without argument info.
        /// </summary>
        private static void addFunction(List<TermInfo> terms, string text, int nameCode, FunctionSections section, bool isProgrammerFriendly, params ArgumentInfo[] arguments)
        {
            terms.Add(new TermInfo(text, TermType.Function, StringsFunctionsDescription[nameCode], section, isProgrammerFriendly, arguments));
        }
        /// <summary>
        /// Works like addFunction, but the entry also carries both names, text under namingWorld
        /// and textEuro under namingEuro, so that NamingType can select between them.
        /// </summary>
        private static void addFunctionEuro(List<TermInfo> terms, string text, string textEuro, int nameCode, FunctionSections section, bool isProgrammerFriendly, params ArgumentInfo[] arguments)
        {
            var info = new TermInfo(text, TermType.Function, StringsFunctionsDescription[nameCode], section, isProgrammerFriendly, arguments);
            info.AddNameGuidPair(text, namingWorld);
            info.AddNameGuidPair(textEuro, namingEuro);
            terms.Add(info);
        }
        /// <summary>
        /// Built once on the first get and cached. Each entry's description is read from
        /// StringsFunctionsDescription by its code, so the language must be loaded first. A code
        /// past the end of the loaded array throws IndexOutOfRangeException. Entries keep their
        /// registration order.
        /// </summary>
        public static TermInfo[] BuiltInFunctions
        {
            get
            {
                if (builtInFunctions == null)
                {
                    List<TermInfo> terms = new List<TermInfo>();
                    addFunction(terms, Functions.Exp, 0, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Abs, 1, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Sqrt, 2, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Cbrt, 3, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Root, Functions.Nthroot, 4, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Log, Functions.Log10, 5, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Ln, Functions.Log, 6, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Lb, Functions.Log2, 7, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Lg, 8, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Factorial, Functions.Fact, 9, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Gamma, Functions.GammaFunction, 10, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Lambertw, Functions.ProductLog, 11, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Re, Functions.RealPart, 12, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Im, Functions.ImaginaryPart, 13, FunctionSections.ComplexNumbers, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Arg, 14, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunctionEuro(terms, Functions.Conj, Functions.Conjugate, 15, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Transp, Functions.Transpose, 16, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Ctransp, Functions.Ctranspose, 17, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Det, Functions.Determinant, 18, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Rank, 19, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Colon, 20, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Sum, Functions.Summation, 21, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Prod, Functions.Product, 22, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Mean, 23, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Max, Functions.Maximum, 24, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Min, Functions.Minimum, 25, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Atan2, 26, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Gcd, 27, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Lcm, 28, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Poly, 29, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.ComplexNumber), new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Conv, 30, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Roots, 31, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Eig, 32, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Spec, 33, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Specrad, 34, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Tr, 35, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Eye, 36, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Linspace, 37, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Logspace, 38, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.String, 39, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.CreateVector, 40, FunctionSections.MatricesAndVectors, true);
                    addFunction(terms, Functions.Column, 41, FunctionSections.Unknown, true);
                    addFunctionEuro(terms, Functions.Deg, Functions.AngleToDegree, 42, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunctionEuro(terms, Functions.Rad, Functions.AngleToRad, 43, FunctionSections.Common, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Default, 44, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Map, 45, FunctionSections.Unknown, false, new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.MapRow, 46, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Solve, 47, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Slice, 48, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.ColumnVector), new ArgumentInfo(ArgumentSections.RealNumber));
                    // Slice is registered a second time, under code 114, with a matrix and two
                    // numbers. The table therefore holds two Slice entries that differ in argument
                    // list and description.
                    addFunction(terms, Functions.Slice, 114, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Ref, 49, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Rref, 50, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Polyval, 51, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Polyvalm, 52, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Fortran, 53, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Latex, 54, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.OneStep, 55, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Diff, 56, FunctionSections.Programming, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Criticalpoints, 57, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.ColumnVector));
                    addFunction(terms, Functions.TotalDifferential, 58, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.ComplexNumber));
                    addFunction(terms, Functions.Gradient, 59, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Jacobi, 60, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Plot, 61, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Int, 62, FunctionSections.Unknown, false, new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Integral, 63, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Solveode, 64, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Taylor, 65, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Cov, 66, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Corrcoef, 67, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Fractal, 68, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Koch, 69, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Integrate, 70, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Julia, 71, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Step, 72, FunctionSections.Unknown, false, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Ln1, 73, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Expm1, 74, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Norm, 75, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.RealNumber), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Random, 76, FunctionSections.Unknown, false, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Interpolate, 77, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Test, 78, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Sierpinsky, 79, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Mandelbrot, 80, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Hilbertmat, 81, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Invhilbertmat, 82, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Expression));
                    addFunction(terms, Functions.Magic, 83, FunctionSections.MatricesAndVectors, true);
                    addFunction(terms, Functions.Primes, 84, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Swapsize, 85, FunctionSections.MatricesAndVectors, true);
                    addFunction(terms, Functions.Christoffel, 86, FunctionSections.Unknown, false);
                    addFunction(terms, Functions.Cross, 87, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Dawson, 88, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Ei, 89, FunctionSections.Unknown, true, new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default), new ArgumentInfo(ArgumentSections.Default));
                    addFunction(terms, Functions.Gcdex, 90, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.BinomialCoefficent, 91, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Polyderoot, 92, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Stieltjes, 93, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));
                    addFunction(terms, Functions.Rot90, 94, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Circul, 95, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix), new ArgumentInfo(ArgumentSections.RealNumber));
                    addFunction(terms, Functions.Invhilb, 96, FunctionSections.MatricesAndVectors, true, new ArgumentInfo(ArgumentSections.Matrix));

                    // Later gets return this same array instance, and NamingType edits its
                    // TermInfo objects in place.
                    builtInFunctions = terms.ToArray();
                }
                return builtInFunctions;
            }
        }
        /// <summary>
        /// Assigning the current Guid again does nothing. Otherwise the new Guid is written into
        /// every built-in TermInfo and into the handled terms of each enabled plugin that
        /// implements IPluginHandleEvaluation. Disabled plugins are left unchanged.
        /// </summary>
        public static Guid NamingType
        {
            get { return currentNamingType; }
            set
            {
                if (currentNamingType == value)
                {
                    return;
                }
                currentNamingType = value;
                // Reading BuiltInFunctions here builds the table if it does not exist yet, and
                // building it needs the language strings.
                foreach (TermInfo info in BuiltInFunctions)
                {
                    info.NameGuid = currentNamingType;
                }
                foreach (PluginInfo plugin in Plugins)
                {
                    if (plugin.Enabled)
                    {
                        if (plugin.Plugin is IPluginHandleEvaluation)
                        {
                            var evaluationHandled = (IPluginHandleEvaluation)plugin.Plugin;
                            foreach (var info in evaluationHandled.TermsHandled)
                            {
                                info.NameGuid = currentNamingType;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Plain get and set over fields that start as the system pair. No check is made on the
        /// assigned value.
        /// </summary>
        public static char ArgumentsSeparator
        {
            get { return argumentsSeparator; }
            set { argumentsSeparator = value; }
        }

        public static char DecimalSymbol
        {
            get { return decimalSymbol; }
            set { decimalSymbol = value; }
        }

        public static bool IsPortableVersion
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the width of a vertical scroll bar, adjusted for current platform and screen resolution.
        /// </summary>
        public static int ScrollBarWidth
        {
            get
            {
                // Base widths of 17, 13 and 6 for PC, PPC and Smartphone are scaled by
                // ScreenFactorAccept; for example, 17 at 144 DPI gives (int)(17 × 1.5) = 25. Any
                // other platform leaves 0, so the next get tries again.
                if (scrollBarWidth == 0)
                {
                    //This size value depends on a platform and a screen resolution.
                    if (Platform == PlatformType.PC)
                    {
                        scrollBarWidth = GlobalParams.ScreenFactorAccept(17);
                    }
                    else if (Platform == PlatformType.PPC)
                    {
                        scrollBarWidth = GlobalParams.ScreenFactorAccept(13);
                    }
                    else if (Platform == PlatformType.Smartphone)
                    {
                        scrollBarWidth = GlobalParams.ScreenFactorAccept(6);
                    }
                }
                return scrollBarWidth;
            }
            // Assigning 0 makes the next get recompute the width from the platform.
            set { scrollBarWidth = value; }
        }

        /// <summary>
        /// Gets a directory where the main executable file is located.
        /// The path ends with a directory separator.
        /// </summary>
        public static string ApplicationPath
        {
            get
            {
                if (applicationPath == null)
                {
                    // Takes the path of the executing assembly's first module and keeps everything
                    // up to and including the last separator, so \Apps\Manager.exe gives \Apps\.
                    // When the path has no separator, LastIndexOf returns -1 and the result is an
                    // empty string.
                    var fileName = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName;
                    applicationPath = fileName.Substring(0, fileName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                }
                return applicationPath;
            }
        }

        /// <summary>
        /// Gets a directory where settings are stored.
        /// The path ends with a directory separator.
        /// </summary>
        public static string SettingsDirectory
        {
            get
            {
                if (settingsDirectory == null)
                {
                    if (IsPortableVersion)
                    {
                        settingsDirectory = ApplicationPath;
                        return settingsDirectory;
                    }

                    try
                    {
                        // The native call writes the folder path into a 260-character buffer, and
                        // its create flag is set to true.
                        StringBuilder sb = new StringBuilder(260);
                        if (SHGetSpecialFolderPath(IntPtr.Zero, sb, 26, true))
                        {
                            // On success, the result is the returned folder plus a fixed
                            // sub-folder name and a separator. On failure it is the application
                            // folder. In both cases the folder is created when it is missing.
                            settingsDirectory = sb.ToString() + Path.DirectorySeparatorChar + "TalviMex" + Path.DirectorySeparatorChar;
                        }
                        else
                        {
                            settingsDirectory = ApplicationPath;
                        }
                        if (!Directory.Exists(settingsDirectory))
                        {
                            Directory.CreateDirectory(settingsDirectory);
                        }
                    }
                    catch
                    {
                        // Any exception, including one from loading coredll or from creating the
                        // directory, falls back to the application folder. That folder is neither
                        // checked nor created here.
                        settingsDirectory = ApplicationPath;
                    }
                }
                return settingsDirectory;
            }
        }

        /// <summary>
        /// Gets the vertical DPI of the display.
        /// </summary>
        public static double ScreenDpi
        {
            get
            {
                if (screenDpi == 0)
                {
                    // The Graphics is created from the hidden control and disposed right after
                    // DpiY is read.
                    using (Graphics gWin = controlClone.CreateGraphics())
                    {
                        screenDpi = gWin.DpiY;
                    }
                    // A zero or negative reading becomes 96, so the cache never stays at 0 and
                    // ScreenResolutionFactor never becomes 0.
                    if (screenDpi <= 0)
                    {
                        screenDpi = 96;
                    }
                }
                return screenDpi;
            }
        }

        /// <summary>
        /// Gets the ratio of a current DPI of the display to a default 96 DPI.
        /// </summary>
        public static double ScreenResolutionFactor
        {
            get
            {
                if (screenResolutionFactor == 0)
                {
                    // Divides by the 96 DPI baseline, so 144 DPI gives 1.5 and 96 DPI gives 1.
                    screenResolutionFactor = ScreenDpi / 96;
                }
                return screenResolutionFactor;
            }
        }

        /// <summary>
        /// Gets an OS underlying the current system.
        /// </summary>
        public static OSType OS
        {
            get
            {
                if (operatingSystem == OSType.NotDefined)
                {
                    // If the Mono.Runtime type exists, the process runs on Mono, and the code
                    // reports Linux whatever the host system is. Every other runtime reports
                    // Windows.
                    if (System.Type.GetType("Mono.Runtime") != null)
                    {
                        operatingSystem = OSType.Linux;
                    }
                    else
                    {
                        operatingSystem = OSType.Windows;
                    }
                }
                return operatingSystem;
            }
        }

        /// <summary>
        /// Gets or sets the platform of the current system.
        /// </summary>
        public static PlatformType Platform
        {
            get
            {
                if (platform == PlatformType.NotDefined)
                {
                    // Detection runs once. Only Windows CE is examined further; every other OS
                    // platform becomes PC.
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        StringBuilder sb = new StringBuilder(50);
                        const uint SPI_GETPLATFORMTYPE = 257;
                        // SPI_GETPLATFORMTYPE fills sb with the platform name. Exactly "PocketPC"
                        // means PPC, and any other name means Smartphone.
                        if (SystemParametersInfo(SPI_GETPLATFORMTYPE, (uint)sb.Capacity, sb, 0) != 0)
                        {
                            if (sb.ToString() == "PocketPC")
                                platform = PlatformType.PPC;
                            else
                                platform = PlatformType.Smartphone;
                        }
                        else
                        {
                            // When the query fails, a few exact DPI values decide: 131 gives
                            // Smartphone, and 128 or 192 gives PPC. Any other DPI asks the user.
                            if (GlobalParams.ScreenDpi == 131)
                            {
                                platform = PlatformType.Smartphone;
                            }
                            else if (GlobalParams.ScreenDpi == 128 || GlobalParams.ScreenDpi == 192)
                            {
                                platform = PlatformType.PPC;
                            }
                            else
                            {
                                // Shows a blocking Yes/No prompt with the FatalErrors[2] key and
                                // the application title. It appears at most once per process,
                                // unless the setter resets the platform to NotDefined.
                                if (MessageBox.Show(GlobalParams.FatalErrors[2], 
                                    GlobalParams.Info.Title, MessageBoxButtons.YesNo, 
                                    MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                {
                                    //Smartphone.
                                    platform = PlatformType.Smartphone;
                                }
                                else
                                {
                                    //PocketPC.
                                    platform = PlatformType.PPC;
                                }
                            }
                        }
                    }
                    else
                    {
                        platform = PlatformType.PC;
                    }
                }
                return platform;
            }
            // Overrides detection, and assigning NotDefined makes the next get detect again. A
            // ScrollBarWidth that is already cached is not recomputed.
            set { platform = value; }
        }

        /// <summary>
        /// Rounds a value to be enough for a current platform touch input
        /// and a screen resolution.
        /// </summary>
        /// <param name="value">Input value.</param>
        /// <returns>A value allowed for touch input.</returns>
        public static int ScreenFactorAccept(int value)
        {
            // Truncates toward zero after scaling: 13 at a factor of 1.25 gives 16 from 16.25, and
            // 13 at 1.5 gives 19 from 19.5.
            return (int)(value * GlobalParams.ScreenResolutionFactor);
        }

        /// <summary>
        /// Converts a System.Drawing.Color structure to a web string color.
        /// </summary>
        public static string ColorToWebColor(Color value)
        {
            // Each channel becomes two upper-case hex digits and alpha is dropped, so R=255,
            // G=128, B=0 gives "#FF8000".
            string r, g, b;
            r = value.R.ToString("X2");
            g = value.G.ToString("X2");
            b = value.B.ToString("X2");

            return "#" + r + g + b;
        }

        /// <summary>
        /// Converts a hexadecimal char (0-9,A-F) to a decimal number.
        /// </summary>
        private static int hexToInt(char hex)
        {
            // Digits fall out of the switch and are parsed by Convert.ToInt16. The letters a to f,
            // in either case, map to 10 to 15. Any other character reaches Convert.ToInt16 and
            // throws FormatException.
            switch (hex.ToString().ToLower())
            {
                case "0": 
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                case "8":
                case "9":
                    break;
                case "a":
                    return 10;
                case "b":
                    return 11;
                case "c":
                    return 12;
                case "d":
                    return 13;
                case "e":
                    return 14;
                case "f":
                    return 15;
            }
            return Convert.ToInt16(hex.ToString());
        }
        
        /// <summary>
        /// Converts a web string color to a System.Drawing.Color structure.
        /// </summary>
        public static int WebColorToColor(string value)
        {
            // Strips every leading '#' and then reads three hex pairs from the first six
            // characters. Fewer than six characters throws IndexOutOfRangeException, and extra
            // characters are ignored.
            value = value.TrimStart('#');
            // Returns the packed ARGB int with alpha 255 rather than a Color, so "#FF8000" gives
            // 0xFFFF8000, which is -32768.
            return Color.FromArgb((hexToInt(value[0]) * 16 + hexToInt(value[1])), (hexToInt(value[2]) * 16 + hexToInt(value[3])), (hexToInt(value[4]) * 16 + hexToInt(value[5]))).ToArgb();
        }

        /// <summary>
        /// Gets a bitmap from a resource.
        /// </summary>
        /// <param name="assembly">Assembly with a resource.</param>
        /// <param name="resourceName">Name of a resource.</param>
        public static Bitmap GetImageFromResources(Assembly assembly, string resourceName)
        {
            Bitmap bmp = null;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (Bitmap image = new Bitmap(stream))
            {
                // The decoded image is copied into a new Bitmap. Both the stream and the
                // stream-backed Bitmap can then be disposed while the caller keeps a copy that
                // does not depend on the stream.
                bmp = new Bitmap(image);
            }
            return bmp;
        }

        /// <summary>
        /// Modifies value to fit a canvas grid.
        /// </summary>
        public static int SnapToGrid(int value)
        {
            // Integer division rounds toward zero before multiplying back. With a grid of 9, 20
            // gives 18, 8 gives 0 and -5 gives 0. A grid size of 0 throws DivideByZeroException.
            return (value / CanvasGridSize * CanvasGridSize);
        }

        /// <summary>
        /// Appends one entry to the debug log and switches Debug on. A non-empty signature writes a
        /// line with a dd.MM.yyyy H:mm:ss timestamp, a tab and the signature. Non-empty text adds a
        /// tab-indented line. When both are empty, the file is still opened but nothing is written.
        /// </summary>
        public static void AppendToLog(string text, string signature)
        {
			if (string.IsNullOrEmpty(DebugPath))
			{
            	// Reads the settingsDirectory cache field directly; that field is filled by an
            	// earlier SettingsDirectory get.
            	DebugPath = settingsDirectory + "MathManager.log";
			}
			if (!Debug)
			{
				Debug = true;
			}
            string str = string.Empty;
			if (!string.IsNullOrEmpty(signature))
			{
				str += DateTime.Now.ToString("dd.MM.yyyy H:mm:ss") + "\t" + signature + "\n";
			}
			if (!string.IsNullOrEmpty(text))
			{
            	str += "\t" + text + "\n";
			}
            // File.AppendText creates the file if it does not exist, and the using block closes it
            // after each entry.
            using (StreamWriter sw = File.AppendText(DebugPath))
            {
                sw.Write(str);
            }
        }

		/// <summary>
		/// When Debug is on, writes a start entry with the calling assembly name, " P" for a
		/// portable build and " D" when not on the PC platform. It then replaces Plugins with what
		/// PluginsManager.Load returns for path. Reading Platform here can trigger platform
		/// detection, including its prompt.
		/// </summary>
		public static void LoadPlugins(string path)
		{
			if (Debug)
			{
				AppendToLog(System.Reflection.Assembly.GetCallingAssembly().FullName + (IsPortableVersion ? " P" : string.Empty) + (Platform != PlatformType.PC ? " D" : string.Empty) + "\n\t" + Info.Version + "\n\t" + Info.PublicGuid + "\n", "ManagerStart");
			}
			Plugins = PluginsManager.Load(path);
		}

		public static void DisposePlugins()
		{
			// Disposes every plugin in the list, whether enabled or not, and logs each one when
			// Debug is on. The list itself is kept.
			foreach (PluginInfo plugin in Plugins)
			{
				plugin.Plugin.Dispose();
                if (Debug)
                {
                    AppendToLog(plugin.Info.ToString() + " disposed", "PluginDispose");
                }
			}
			if (Debug)
			{
				AppendToLog(Info.ToString() + " disposed", "ManagerDispose");
			}
            if (GlobalParams.Debug)
            {
                // With Debug on and the log file present, Process.Start opens the log with the
                // program that the shell associates with it.
                string fileName = settingsDirectory + "MathManager.log";
                if (File.Exists(fileName))
                {
                    System.Diagnostics.Process.Start(fileName, string.Empty);
                }
            }
		}

        /// <summary>
        /// Picks InterfaceLanguage from AvailableLanguages and fully loads that file, so
        /// LoadAvailableLanguages must run first. A value that is not three characters long becomes
        /// "eng". An exact code match wins; without one, a row coded eng is kept, and otherwise row
        /// 0. For rows deu, eng, fra, "fra" gives 2 and "xyz" gives 1. With no rows, reading row 0
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static void SetLanguage(string value)
        {
			if (Debug)
			{
					AppendToLog("PreferredLanguage\t" + value + "\nTotal\t" + AvailableLanguages.GetLength(0) + "\n", "CultureInfo");
			}
			InterfaceLanguage = 0;
			if (value.Length != 3)
			{
				value = "eng";
			}
			for (int i = 0; i < AvailableLanguages.GetLength(0); i++)
			{
				if (AvailableLanguages[i, 0].ToLower() == value.ToLower())
				{
					InterfaceLanguage = i;
					break;
				}
				else if (AvailableLanguages[i, 0].ToLower() == "eng")
				{
					InterfaceLanguage = i;
				}
			}
			// Loads from ApplicationPath using the code as stored in the table; ParseLanguage
			// upper-cases it for the file name.
			ParseLanguage(AvailableLanguages[InterfaceLanguage, 0], true);
        }

        public static void LoadAvailableLanguages()
        {
			if (Debug)
			{
				AppendToLog("Start","LoadAvailableLanguages");
			}
            LoadAvailableLanguages(ApplicationPath);
        }
        /// <summary>
        /// Reads only the header of each config/lang_* file under path to build AvailableLanguages.
        /// A file that fails to parse is skipped. Any other failure, such as a missing config
        /// folder, is rethrown as an exception that carries FatalErrors[0].
        /// </summary>
        public static void LoadAvailableLanguages(string path)
        {
            try
            {
                var fis = new DirectoryInfo(path + "config" + Path.DirectorySeparatorChar).GetFiles("lang_*");
                if (Debug)
                {
                    AppendToLog("Path:" + path + "config" + Path.DirectorySeparatorChar, "LanguagesOnDisk");
                }
                var stack = new Stack();

                for (int i = 0; i < fis.Length; i++)
                {
                    try
                    {
                        // Characters 5 to 7 of the file name are the code, so lang_ENG.mlc gives
                        // ENG. With fullload false, a passing header returns early after setting
                        // CurLang3Letter and CurLangFull, which the next line reads.
                        ParseLanguage(fis[i].Name.Substring(5, 3), false, path);
                        // The code and name are joined with '/' and split on '/' below, so a full
                        // name that contains '/' keeps only the part before it.
                        stack.Push(GlobalParams.CurLang3Letter + "/" + GlobalParams.CurLangFull);
                    }
                    catch
                    {
                    }
                }

                GlobalParams.AvailableLanguages = new string[stack.Count, 2];
                // Popping fills the rows from the end, which restores listing order: after pushes
                // of A, B and C, row 2 gets C, row 1 gets B and row 0 gets A. With no files, the
                // table has zero rows.
                for (int i = stack.Count - 1; i >= 0; i--)
                {
                    var str = (string)stack.Pop();
                    var langs = str.Split('/');
                    GlobalParams.AvailableLanguages[i, 0] = langs[0];
                    GlobalParams.AvailableLanguages[i, 1] = langs[1];
                }
            }
            catch
            {                
                throw new Exception(GlobalParams.FatalErrors[0]);
            }
        }

        public static void ParseLanguage(string country, bool fullload)
        {
            ParseLanguage(country, fullload, null);
        }
        
        /// <summary>
        /// Opens config/lang_&lt;CODE&gt;.mlc under path, or under ApplicationPath when path is
        /// null. The first three lines are the code, the full name and a number that is checked
        /// against the file size. A header-only call returns after a passing check. A full load
        /// then fills the five string arrays from "$$&lt;count&gt;" sections. Every failure becomes
        /// an exception with FatalErrors[0] and the file path.
        /// </summary>
        public static void ParseLanguage(string country, bool fullload, string path)
        {
			if (Debug)
			{
				AppendToLog("Country\t" + country + "\nfullload\t" + fullload.ToString() + "\npath\t" + path, "ParseLanguage");
			}
            try
            {
                // curArray is the section index and is -1 before the first "$$" line; i is the
                // next free slot in the current section's array.
                int curArray = -1;
                int i = 0;
                // country is reused to hold the full path, so "eng" gives <ApplicationPath>config,
                // a separator and lang_ENG.mlc, and the final catch can report that path.
                country = (path ?? ApplicationPath) + "config" + Path.DirectorySeparatorChar + "lang_" + country.ToUpper() + ".mlc";

                if (Debug)
                {
                    AppendToLog("Download language file\t" + country, "BeginLanguageSwitch");
                }
                // The size is read before the file is opened, so a missing file throws here and
                // reaches the final catch.
                var size = new FileInfo(country).Length;
                const long const1 = 10L;
                const long const2 = 100000000L;
                long numLine;
                using (var fs = File.Open(country, FileMode.Open, FileAccess.Read))
                {
                    if (fs != null)
                    {
                        using (var file = new StreamReader(fs))
                        {
                            CurLang3Letter = file.ReadLine();
                            CurLangFull = file.ReadLine();
                            var numText = file.ReadLine();
                            // The third line needs at least eleven characters. Its digit at index
                            // 10 is multiplied by const2 and added to its whole value. The first
                            // three digits of the sum are dropped, the rest is divided by const1,
                            // and that is added to the file size; the total must equal 6543210.
                            // For example, "12345678901" gives 12445678901, dropping "124" leaves
                            // 45678901, and dividing by 10 gives 4567890, so only a 1975320-byte
                            // file passes.
                            numLine = Convert.ToInt64(numText) + Convert.ToInt64(numText[10].ToString()) * const2;
                            bool flag = (Convert.ToInt64(numLine.ToString().Remove(0, 3)) / const1 + size) == 6543210;
                            // A header-only call stops here, with CurLang3Letter and CurLangFull
                            // set and the string arrays untouched.
                            if (!fullload && flag)
                            {
                                return;
                            }
                            // A failed check throws even for a header-only call, and the final
                            // catch turns it into the language failure error.
                            if (!flag)
                            {
                                throw new Exception();
                            }
                            string temp;
                            var finished = false;
                            // A line "$$<n>" starts the next section and allocates its array with
                            // n slots. The sections fill StringsGUI, StringsFunctionsDescription,
                            // StringsErrors, StringsMathBookContent and StringsToolTip in that
                            // fixed order. Non-empty lines go into the current section in order.
                            // Lines before the first "$$" and empty lines are skipped, and more
                            // lines than n throws.
                            while (!finished && file.Peek() >= 0)
                            {
                                temp = file.ReadLine();
                                if (temp.StartsWith("$$"))
                                {
                                    curArray++;
                                    switch (curArray)
                                    {
                                        case 0:
                                            StringsGUI = new string[Convert.ToInt16(temp.Remove(0, 2))];
                                            break;
                                        case 1:
                                            StringsFunctionsDescription = new string[Convert.ToInt16(temp.Remove(0, 2))];
                                            break;
                                        case 2:
                                            StringsErrors = new string[Convert.ToInt16(temp.Remove(0, 2))];
                                            break;
                                        case 3:
                                            StringsMathBookContent = new string[Convert.ToInt16(temp.Remove(0, 2))];
                                            break;
                                        case 4:
                                            StringsToolTip = new string[Convert.ToInt16(temp.Remove(0, 2))];
                                            break;
                                    }
                                    i = 0;
                                }
                                else if (temp != string.Empty)
                                {
                                    switch (curArray)
                                    {
                                        case 0:
                                            StringsGUI[i++] = temp;
                                            break;
                                        case 1:
                                            StringsFunctionsDescription[i++] = temp;
                                            break;
                                        case 2:
                                            StringsErrors[i++] = temp;
                                            break;
                                        case 3:
                                            StringsMathBookContent[i++] = temp;
                                            break;
                                        case 4:
                                            StringsToolTip[i++] = temp;
                                            break;
                                        case 5:
                                            // After a sixth "$$" line, the next non-empty line
                                            // ends reading, so anything after it is ignored.
                                            finished = true;
                                            break;
                                    }
                                }
                            }
                            // Picks the naming scheme from the second digit of the computed
                            // number: '7' gives namingWorld and anything else gives namingEuro.
                            // Only the CurrentNamingType field is set; NamingType and its TermInfo
                            // updates are not touched.
                            CurrentNamingType = numLine.ToString()[1] == '7' ? namingWorld : namingEuro;
                        }
                    }
                }
            }
            catch
            {
                // Any failure inside this method, including the header check and a section
                // overflow, surfaces as one exception whose message is FatalErrors[0], a newline
                // and the file path.
                throw new Exception(GlobalParams.FatalErrors[0] + "\n" + country);
            }
        }
    }
}
