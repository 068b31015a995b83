/*
 * Runs a text adventure inside a WPF user control: pressing Enter in textBox1 sends the typed line
 * to input_command, which turns it into a verb index and a NounType, and do_command then calls the
 * matching verb_ handler and rebuilds the room header with show_room. All game state lives in this
 * class's fields: the room table p with exits that can change, the object table ob whose room
 * numbers mark where each object is (0 out of play, 27 carried), the current room cp and two
 * flags. Handlers append their messages to a running action log that trim_action_text keeps
 * bounded, and OnRender draws the log, the header and a prompt by hand rather than through bound
 * controls. Ending the game hides the input box and calls the owner's EnableSaveGameMenuItem with
 * false. verb_save and verb_load write and read the state as plain text, one value per line, in a
 * fixed order.
 */
namespace NuclearSubmarine
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for MainUserControl.xaml
    /// </summary>
    public partial class MainUserControl : UserControl
    {
        /// <summary>
        /// Window that hosts this control; it may stay null, and both adventure_over and LoadGame
        /// check for that before calling EnableSaveGameMenuItem on it.
        /// </summary>
        public MainWindow owner = null;
        /// <summary>
        /// Header text rebuilt by show_room after every executed command and drawn at the top by
        /// DrawContents.
        /// </summary>
        private string szRoomDescription;
        /// <summary>
        /// Running log of echoed commands and responses. Handlers only ever append to it, and
        /// trim_action_text drops whole leading lines once it grows past 2048 characters.
        /// </summary>
        private string szActionDescription;

        /// <summary>
        /// Room table indexed by room number. Index 0 is a blank placeholder, because an exit value
        /// of 0 means there is no way through.
        /// </summary>
        private place[] p;
        /// <summary>
        /// Object table. Each entry's room field is its location: 0 means out of play and 27 means
        /// in the player's hands.
        /// </summary>
        private adventure_object[] ob;
        /// <summary>
        /// Index into p of the room the player is in.
        /// </summary>
        private int cp;
        /// <summary>
        /// Set by WEAR and cleared when the outfit is dropped; move_dir and the red button check it
        /// before letting the player into water.
        /// </summary>
        private bool wearingSCUBA;
        /// <summary>
        /// Set by OIL on the gate; OPEN refuses the gate until this is true.
        /// </summary>
        private bool oiledGate;

        public MainUserControl()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            initialize_game();
            show_room();

            // Gives the log a non-null starting value, since trim_action_text and DrawContents
            // read it and the handlers append to it.
            szActionDescription = string.Empty;

            // Puts the caret in the command box so the player can type at once.
            textBox1.Focus();
        }

        /// <summary>
        /// All game text is painted here by hand, and the InvalidateVisual call after each command
        /// triggers this again so the new log and header appear.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            DrawContents(drawingContext);
        }

        /// <summary>
        /// Keeps the log bounded by removing the oldest line, one at a time, until the text is at
        /// most 2048 characters. For example, a 2100-character log whose first line is 60
        /// characters long, counting its newline, shrinks to 2040 after one pass and the loop
        /// stops. If no newline is left, the text stays over the limit rather than being cut
        /// mid-line.
        /// </summary>
        private void trim_action_text()
        {
            while (szActionDescription.Length > 2048)
            {
                int intNewlineIndex = szActionDescription.IndexOf('\n');
                if (intNewlineIndex == -1)
                {
                    return;
                }

                szActionDescription = szActionDescription.Substring(intNewlineIndex + 1);
            }
        }

        /// <summary>
        /// Builds the starting world. Each place lists its exits as target room numbers in the
        /// order north, south, east, west, up, down, with 0 for none; p[1], for example, leads east
        /// to 2 and west to 19. Rooms 20 to 23 link only among themselves, apart from the way up
        /// from 23 to 24. Several exits are opened or closed later by commands, so these values are
        /// only the initial layout.
        /// </summary>
        private void initialize_game()
        {
            p = new place[27];

            // Placeholder so room numbers can index the array directly; no exit leads to it.
            p[0] = new place("", 0, 0, 0, 0, 0, 0);
            p[1] = new place("You are in a nuclear submarine", 0, 0, 2, 19, 0, 0);
            p[2] = new place("You are in an airlock chamber", 0, 0, 0, 1, 0, 0);
            p[3] = new place("You are in an underwater area", 0, 0, 0, 2, 0, 4);
            p[4] = new place("You are in an underwater area", 0, 0, 0, 0, 3, 5);
            p[5] = new place("You are in an underwater area", 0, 0, 0, 25, 4, 0);
            p[6] = new place("You are in the score room", 0, 0, 0, 0, 1, 0);
            p[7] = new place("You are in the room of illumination", 0, 26, 0, 0, 0, 0);
            p[8] = new place("You are in the first dark room", 26, 12, 10, 9, 0, 0);
            p[9] = new place("You are in an enchanted room", 0, 0, 8, 0, 0, 0);
            p[10] = new place("You are in a big room in the cave", 0, 0, 0, 8, 0, 0);
            p[11] = new place("You are in the room of valuable weaponry", 0, 0, 13, 0, 0, 10);
            p[12] = new place("You are at the edge of a cliff", 8, 0, 0, 0, 0, 0);
            p[13] = new place("You are in the room of \"spring\"", 0, 0, 0, 11, 0, 0);
            p[14] = new place("You are at the bottom of a cliff", 0, 0, 15, 17, 0, 0);
            p[15] = new place("You are in a room called \"Tehran\"", 0, 0, 0, 14, 0, 0);
            p[16] = new place("You are in a secret room", 0, 0, 0, 15, 0, 0);
            p[17] = new place("You are at the foot of a rusted gateway", 0, 0, 14, 0, 0, 0);
            p[18] = new place("You are in a treasure room", 0, 17, 0, 0, 0, 0);
            p[19] = new place("You are in the submarine's engine room", 0, 0, 1, 0, 0, 0);
            p[20] = new place("You are in a twisty cave", 21, 22, 21, 23, 0, 0);
            p[21] = new place("You are in a twisty cave", 23, 22, 20, 20, 0, 0);
            p[22] = new place("You are in a twisty cave", 20, 23, 21, 23, 0, 0);
            p[23] = new place("You are in a twisty cave", 20, 22, 21, 22, 24, 0);
            p[24] = new place("You are in a dead end", 0, 0, 0, 0, 0, 23);
            p[25] = new place("You are in an underwater treasure room", 0, 0, 5, 0, 0, 0);
            p[26] = new place("You are in the first air room", 0, 0, 0, 0, 0, 5);

            // The object index is the identity that every handler and MapNounToObject uses, so the
            // order here must not change; the trailing notes show which typed nouns reach each
            // entry. Entries that start in room 0 (the loaded reactor, the empty spear gun and the
            // pearl) stay hidden until a command moves them into play.
            ob = new adventure_object[30];

            ob[0] = new adventure_object("", 0);
            ob[1] = new adventure_object("Closed hatch on the floor", 1); // HATCH
            ob[2] = new adventure_object("Start button", 19); // BUTTON
            ob[3] = new adventure_object("Empty reactor", 19); // REACTOR
            ob[4] = new adventure_object("Reactor loaded with plutonium", 0); // REACTOR
            ob[5] = new adventure_object("SCUBA outfit", 6); // OUTFIT or SCUBA
            ob[6] = new adventure_object("Loaded spear gun", 6); // SPEAR GUN
            ob[7] = new adventure_object("Empty spear gun", 0); // SPEAR GUN
            ob[8] = new adventure_object("=Person-eating shark=", 4); // SHARK
            ob[9] = new adventure_object("Cave", 5); // CAVE
            ob[10] = new adventure_object("Wall mirror", 26); // MIRROR
            ob[11] = new adventure_object("Lit lamp", 7); // LAMP
            ob[12] = new adventure_object("Curtain of darkness", 26); // DARK
            ob[13] = new adventure_object("* Simulated diamond necklace *", 8); // NECKLACE
            ob[14] = new adventure_object("Blaster wand", 9); // WAND
            ob[15] = new adventure_object("Cave in on the ceiling", 10); // CAVE
            ob[16] = new adventure_object("* Plastic dagger *", 11); // DAGGER
            ob[17] = new adventure_object("Trampoline", 13); // TRAMPOLINE
            ob[18] = new adventure_object("Small shut oyster", 14); // OYSTER
            ob[19] = new adventure_object("* Cultured pearl *", 0); // PEARL
            ob[20] = new adventure_object("* Iranian rug *", 15); // RUG or CARPET
            ob[21] = new adventure_object("Copper key", 2); // KEY
            ob[22] = new adventure_object("Can of None-In-1 Oil", 16); // OIL
            ob[23] = new adventure_object("Rusted northbound gate", 17); // GATE
            ob[24] = new adventure_object("* Collection of counterfeit coins *", 18); // COINS
            ob[25] = new adventure_object("Curtain of light", 18); // LIGHT
            ob[26] = new adventure_object("Piece of radioactive plutonium", 22); // PLUTONIUM
            ob[27] = new adventure_object("Set of lead tongs", 24); // TONGS
            ob[28] = new adventure_object("* Imitation treasure chest *", 25); // TREASURE or CHEST
            ob[29] = new adventure_object("Red button", 2); // BUTTON

            // A new game starts in the submarine, with no outfit worn and the gate not yet oiled.
            cp = 1;
            wearingSCUBA = false;
            oiledGate = false;
        }

        /// <summary>
        /// Rebuilds szRoomDescription for room cp: the room name, then every object whose room is
        /// cp, then each direction whose exit is nonzero. Object names are packed onto lines of
        /// about 77 characters. For example, with 50 characters already on the line, a 30-character
        /// name would bring it to 80, which is over 77, so a newline goes in first.
        /// </summary>
        private void show_room()
        {
            // Rooms 8 through 24, except the engine room 19, are dark. Unless the lamp (ob[11]) is
            // in the room or carried, only a darkness message is shown, and neither items nor
            // exits are listed.
            if ((cp > 7) && (cp < 25) && (cp != 19) && (ob[11].room != cp) && (ob[11].room != 27))
            {
                szRoomDescription = "It's too dark to see!";
                return;
            }

            string[] szDirection = new string[] { "North", "South", "East", "West", "Up", "Down" };
            szRoomDescription = p[cp].name + ".";

            bool bSayIt = false;
            int intRunningChars = 0;
            // Starts at 1 so the blank placeholder object is never listed.
            for (int o = 1; o < ob.Length; o++)
            {
                if (ob[o].room == cp)
                {
                    if (!bSayIt)
                    {
                        szRoomDescription += "  Visible items:\n\n";
                        bSayIt = true;
                    }

                    if (ob[o].name.Length + intRunningChars > 77)
                    {
                        szRoomDescription += "\n";
                        intRunningChars = 0;
                    }

                    szRoomDescription += ob[o].name + ".  ";
                    // The extra three counts the ".  " separator appended after each name.
                    intRunningChars += ob[o].name.Length + 3;
                }
            }

            bSayIt = false;
            // dir indexes both exit and szDirection, so the two must keep the same N S E W U D
            // order.
            for (int dir = 0; dir <= 5; dir++)
            {
                if (p[cp].exit[dir] != 0)
                {
                    if (!bSayIt)
                    {
                        szRoomDescription += "\n\nObvious exits:";
                        bSayIt = true;
                    }

                    szRoomDescription += " " + szDirection[dir];
                }
            }
        }

        /// <summary>
        /// Paints three layers. The log is placed so that its last line ends just above textBox1,
        /// which means new text pushes older lines upward. The header is drawn afterwards on a
        /// white band, so any log lines that rise that high are hidden behind it. The prompt is
        /// drawn only while the input box is visible, so it disappears when the game ends.
        /// </summary>
        private void DrawContents(DrawingContext dc)
        {
            // Top-left corner of the command box in this control's coordinates; both the log and
            // the prompt are positioned relative to its top edge.
            Point pt = textBox1.TranslatePoint(new Point(0, 0), this);

            FormattedText t = new FormattedText(
                szActionDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                12, Brushes.Black);

            // Bottom-anchored: the y position is the box top minus the text height minus a 5-pixel
            // gap.
            dc.DrawText(t, new Point(5, pt.Y - t.Height - 5));

            t = new FormattedText(
                szRoomDescription,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface("Verdana"),
                12, Brushes.Black);

            // The band is 12 pixels taller than the header text and 2000 pixels wide, covering
            // whatever the log drew underneath.
            dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, 2000, t.Height + 12));
            dc.DrawText(t, new Point(5, 5));

            // Separator line just below the header, at the text height plus 10.
            dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, t.Height + 10), new Point(2000, t.Height + 10));

            if (textBox1.Visibility == Visibility.Visible)
            {
                t = new FormattedText(
                    "  ------> What now? ",
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    12, Brushes.Black);

                dc.DrawText(t, new Point(5, pt.Y + 4));
            }
        }

        /// <summary>
        /// Room record. exit holds an array reference, so writing p[n].exit[d] changes the room in
        /// place, and the change lasts for all later moves.
        /// </summary>
        private struct place
        {
            public string name;
            public int[] exit; // N S E W U D

            public place(string theName,
                int north, int south, int east, int west, int up, int down)
            {
                exit = new int[6];

                name = theName;
                exit[0] = north;
                exit[1] = south;
                exit[2] = east;
                exit[3] = west;
                exit[4] = up;
                exit[5] = down;
            }
        }

        /// <summary>
        /// Object record. Code moves objects by writing ob[i].room directly on the array element;
        /// because this is a struct, copying an entry into a local first would change only the
        /// copy.
        /// </summary>
        struct adventure_object
        {
            public string name;
            public int room;

            public adventure_object(string theName, int startingRoom)
            {
                name = theName;
                room = startingRoom;
            }
        }

        /// <summary>
        /// Only Enter starts a turn. The line is parsed and, if both words are known, executed. The
        /// box is then cleared either way, the log is trimmed and a redraw is requested. A failed
        /// parse skips do_command, so the header is not rebuilt on that turn.
        /// </summary>
        private void textBox1_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                string cmd = textBox1.Text;
                int intVerb;
                NounType nounEnum;
                if (input_command(cmd, out intVerb, out nounEnum))
                {
                    do_command(intVerb, nounEnum);
                }

                textBox1.Text = string.Empty;

                trim_action_text();
                this.InvalidateVisual();
            }
        }

        /// <summary>
        /// Raw verb and noun text from the last command, exactly as typed; handlers quote them back
        /// in messages, as in verb_what.
        /// </summary>
        private string verb_str = string.Empty;
        private string noun_str = string.Empty;

        /// <summary>
        /// Splits the command at the first space, then matches the first four characters of each
        /// part, upper-cased, against the tables. For "take lamp", verb_str is "take" and noun_str
        /// is "lamp"; "TAKE" is found at index 14, and "LAMP" gives NounType.LAMP. If either word
        /// is unknown, a message is logged and false is returned. A missing noun leaves
        /// NounType.none and still succeeds. The typed line is echoed into the log first in every
        /// case.
        /// </summary>
        private bool input_command(string szCommand, out int verb, out NounType noun)
        {
            // Each entry's index is the verb number that do_command switches on, so synonyms sit
            // at adjacent indices. Inserting a word anywhere but the end would shift every later
            // number in that switch. Entry 0 is skipped by the search.
            string[] szVerb =
            {
                "", // 0
                "NORT", "N", // 1
                "SOUT", "S", // 3
                "EAST", "E", // 5
                "WEST", "W", // 7
                "UP",   "U", // 9
                "DOWN", "D", // 11
                "GET",  "TAKE", // 13
                "DROP", "RELE", // 15
                "THRO", // 17
                "PRES", "PUSH", // 18
                "OPEN", "UNLO", // 20
                "JUMP", // 22
                "GO",   "SHOO", // 23
                "KILL", // 25
                "WAVE", // 26
                "INSE", // 27
                "WEAR", // 28
                "SEAR", // 29
                "OIL",  // 30
                "LOOK",
                "INVE", "I",
                "HELP", // 34
                "QUIT", // 35
                "SWIM", // 36
                "SCOR", // 37
                "BREA", "." /* 39 */, "P" /* 40 */, "L" /* 41 */,
                "SAVE", "LOAD"
            };

            // Positions must match the NounType values, because the search reads
            // szNoun[(int)nounEnum].
            string[] szNoun =
            {
                "",
                "HATC", "BUTT", "REAC", "OUTF", "SCUB",
                "SPEA", "GUN", "SHAR", "CAVE", "MIRR",
                "LAMP", "DARK", "NECK", "WAND", "DAGG",
                "TRAM", "OYST", "PEAR", "RUG", "CARP",
                "KEY", "OIL", "GATE", "COIN", "LIGH",
                "PLUT", "TONG", "TREA", "CHES"
            };

            verb = 0;
            noun = NounType.none;
            verb_str = string.Empty;
            noun_str = string.Empty;

            // The echo repeats the drawn prompt, so the log reads like a transcript.
            szActionDescription += "  ------> What now? " + szCommand + "\n";

            int i = 0;
            while ((i < szCommand.Length) && (szCommand[i] != ' '))
            {
                i++;
            }

            verb_str = szCommand.Substring(0, i);

            // The noun is only read when the first word is shorter than 30 characters; with a
            // longer first word, noun_str stays empty.
            if (i < 30)
            {
                int j = i;
                while ((j < szCommand.Length) && (szCommand[j] == ' '))
                {
                    j++;
                }

                if (j < szCommand.Length)
                {
                    // Everything after the gap is kept. "get the lamp" gives noun_str "the lamp",
                    // which matches no noun, while "get lamp now" matches LAMP from its first four
                    // letters.
                    noun_str = szCommand.Substring(j);
                }
            }

            // Because words are cut to four letters, any word with the right start matches;
            // "northward", for example, becomes NORT and verb 1.
            string szThisVerb = verb_str;
            if (szThisVerb.Length > 4)
            {
                szThisVerb = szThisVerb.Substring(0, 4);
            }

            szThisVerb = szThisVerb.ToUpper();
            // The search starts at 1, so an empty command finds no verb and is reported as
            // unknown.
            i = 1;
            while ((i < szVerb.Length) && (szThisVerb != szVerb[i]))
            {
                i++;
            }

            if (i < szVerb.Length)
            {
                verb = i;
            }
            else
            {
                szActionDescription += "I don't know how to \"" + verb_str + "\" something.\n";
                return false;
            }

            if (noun_str != string.Empty)
            {
                string szThisNoun = noun_str;
                if (szThisNoun.Length > 4)
                {
                    szThisNoun = szThisNoun.Substring(0, 4);
                }

                szThisNoun = szThisNoun.ToUpper();

                // Starts just past none and walks the enum up to the last sentinel.
                NounType nounEnum = NounType.none;
                ++nounEnum;
                while ((nounEnum < NounType.last) && (szThisNoun != szNoun[(int)nounEnum]))
                {
                    ++nounEnum;
                }

                if (nounEnum < NounType.last)
                {
                    noun = nounEnum;
                }
                else
                {
                    szActionDescription += "I don't know what \"" + noun_str + "\" is.\n";
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Maps verb indices to handlers, with synonym pairs sharing a case, and then rebuilds the
        /// room header, since most handlers can move the player or objects. Numbers 1 to 12 map to
        /// the six directions in N S E W U D order. Indices 39, 40 and 41, the short forms near the
        /// end of the table, go to take, drop and look.
        /// </summary>
        private void do_command(int verb, NounType noun)
        {
            switch (verb)
            {
                case 1:
                case 2:
                    move_dir(0);
                    break;
                case 3:
                case 4:
                    move_dir(1);
                    break;
                case 5:
                case 6:
                    move_dir(2);
                    break;
                case 7:
                case 8:
                    move_dir(3);
                    break;
                case 9:
                case 10:
                    move_dir(4);
                    break;
                case 11:
                case 12:
                    move_dir(5);
                    break;
                case 13:
                case 14:
                    verb_take(noun);
                    break;
                case 15:
                case 16:
                    verb_drop(noun);
                    break;
                case 17:
                    verb_throw(noun);
                    break;
                case 18:
                case 19:
                    verb_press(noun);
                    break;
                case 20:
                case 21:
                    verb_open(noun);
                    break;
                case 22:
                    verb_jump();
                    break;
                case 23:
                    verb_go(noun);
                    break;
                case 24:
                    verb_shoot();
                    break;
                case 25:
                    verb_kill();
                    break;
                case 26:
                    verb_wave(noun);
                    break;
                case 27:
                    verb_insert(noun);
                    break;
                case 28:
                    verb_wear(noun);
                    break;
                case 29:
                    verb_search();
                    break;
                case 30:
                    verb_oil(noun);
                    break;
                case 31:
                    verb_look(noun);
                    break;
                case 32:
                case 33:
                    verb_inventory();
                    break;
                case 34:
                    verb_help();
                    break;
                case 35:
                    verb_quit();
                    break;
                case 36:
                    verb_swim();
                    break;
                case 37:
                    verb_score();
                    break;
                case 38:
                    verb_break(noun);
                    break;
                case 39:
                    verb_take(noun);
                    break;
                case 40:
                    verb_drop(noun);
                    break;
                case 41:
                    verb_look(noun);
                    break;
                case 42:
                    verb_save();
                    break;
                case 43:
                    verb_load();
                    break;
            }

            show_room();
        }

        /// <summary>
        /// Ends the game by drowning. The word "sea" is added in the water rooms: 3, 4, 5 and 25,
        /// plus the airlock 2 once its west exit to the submarine is closed, meaning it is flooded.
        /// </summary>
        void drown()
        {
            szActionDescription += "You can't breathe ";
            if (((cp == 2) && (p[cp].exit[3] == 0)) || (cp == 3) || (cp == 4) || (cp == 5) || (cp == 25))
            {
                szActionDescription += "sea ";
            }
            szActionDescription += "water!  You're dead!\n";
            lose();
        }

        /// <summary>
        /// Tries to move along exit direc. The checks run in order: no exit at all; then the shark,
        /// which blocks only the way down while it shares the room; then entering room 5 without
        /// the outfit, which drowns the player. cp changes only if every check passes.
        /// </summary>
        void move_dir(int direc)
        {
            if (p[cp].exit[direc] == 0)
            {
                szActionDescription += "There is no way to go that direction.\n";
            }
            else if ((ob[8].room == cp) && (direc == 5))
            {
                szActionDescription += "The shark will not let you pass!!!\n";
            }
            else if ((p[cp].exit[direc] == 5) && (!wearingSCUBA))
            {
                drown();
            }
            else
            {
                cp = p[cp].exit[direc];
                szActionDescription += "Ok\n";
            }
        }

        /// <summary>
        /// Asks for a missing noun by quoting the verb as typed, for example "wave what?".
        /// </summary>
        void verb_what()
        {
            szActionDescription += verb_str + " what?\n";
        }

        /// <summary>
        /// Values mirror szNoun entry by entry, starting at none = 0. last is a sentinel used as
        /// the search bound, not a real noun.
        /// </summary>
        enum NounType
        {
            none = 0, HATC, BUTT, REAC, OUTF, SCUB, SPEA, GUN, SHAR, CAVE,
            MIRR, LAMP, DARK, NECK, WAND, DAGG, TRAM, OYST, PEAR, RUG,
            CARP, KEY, OIL, GATE, COIN, LIGH, PLUT, TONG, TREA, CHES, last
        }

        /// <summary>
        /// Turns a parsed noun into an ob index. Nouns that name two objects choose by location:
        /// BUTT gives the start button 2 if it is in room, and otherwise the red button 29. REAC,
        /// SPEA/GUN and CAVE choose the same way between 3 and 4, 6 and 7, and 15 and 9. Callers
        /// pass cp to find what is here, or 27 to find what is carried. none and last fall through
        /// to 0.
        /// </summary>
        int MapNounToObject(NounType noun, int room)
        {
            switch (noun)
            {
                case NounType.HATC:
                    return 1;
                case NounType.BUTT:
                    return ob[2].room == room ? 2 : 29;
                case NounType.REAC:
                    return ob[3].room == room ? 3 : 4;
                case NounType.OUTF:
                case NounType.SCUB:
                    return 5;
                case NounType.SPEA:
                case NounType.GUN:
                    return ob[6].room == room ? 6 : 7;
                case NounType.SHAR:
                    return 8;
                case NounType.CAVE:
                    return ob[15].room == room ? 15 : 9;
                case NounType.MIRR:
                    return 10;
                case NounType.LAMP:
                    return 11;
                case NounType.DARK:
                    return 12;
                case NounType.NECK:
                    return 13;
                case NounType.WAND:
                    return 14;
                case NounType.DAGG:
                    return 16;
                case NounType.TRAM:
                    return 17;
                case NounType.OYST:
                    return 18;
                case NounType.PEAR:
                    return 19;
                case NounType.RUG:
                case NounType.CARP:
                    return 20;
                case NounType.KEY:
                    return 21;
                case NounType.OIL:
                    return 22;
                case NounType.GATE:
                    return 23;
                case NounType.COIN:
                    return 24;
                case NounType.LIGH:
                    return 25;
                case NounType.PLUT:
                    return 26;
                case NounType.TONG:
                    return 27;
                case NounType.TREA:
                case NounType.CHES:
                    return 28;
            }

            return 0;
        }

        /// <summary>
        /// Picks up an object in the current room by setting its room to 27. After the missing-noun
        /// check, fixed scenery nouns are refused, then the carry limit is checked, and only then
        /// whether the object is here.
        /// </summary>
        void verb_take(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if ((noun == NounType.HATC) ||
                (noun == NounType.BUTT) ||
                (noun == NounType.REAC) ||
                (noun == NounType.SHAR) ||
                (noun == NounType.CAVE) ||
                (noun == NounType.MIRR) ||
                (noun == NounType.DARK) ||
                (noun == NounType.OYST) ||
                (noun == NounType.GATE) ||
                (noun == NounType.LIGH))
            {
                szActionDescription += "It's beyond your power to do that.\n";
                return;
            }

            int o = 0;
            // Counts carried objects among indices 1 to 28. Once 7 are held, o exceeds 6 and any
            // further take is refused.
            for (int i = 1; i <= 28; i++)
            {
                if (ob[i].room == 27)
                {
                    o = o + 1;
                }
            }

            if (o > 6)
            {
                szActionDescription += "You are currently holding too much. Try: INVENTORY\n";
                return;
            }

            int objIndex = MapNounToObject(noun, cp);
            if (ob[objIndex].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }

            szActionDescription += "Ok\n";
            ob[objIndex].room = 27;

            // The plutonium is lethal unless the tongs are already carried. The object is still
            // moved into the inventory before the game ends.
            if ((objIndex == 26) && (ob[27].room != 27)) // taking plutonium without tongs
            {
                szActionDescription += "The radiation killed you!  You're dead!\n";
                lose();
            }
        }

        /// <summary>
        /// Lists every carried object, wrapping names at about 77 characters as show_room does, and
        /// then notes the outfit separately if it is worn. The worn outfit also appears in the
        /// list, because wearing it does not change its room.
        /// </summary>
        void verb_inventory()
        {
            szActionDescription += "You are currently holding the following:\n";

            bool bHolding = false;
            int intRunningChars = 0;

            for (int i = 0; i < ob.Length; i++)
            {
                if (ob[i].room == 27)
                {
                    bHolding = true;

                    if (ob[i].name.Length + intRunningChars > 77)
                    {
                        szActionDescription += "\n";
                        intRunningChars = 0;
                    }

                    szActionDescription += ob[i].name + ".  ";
                    intRunningChars += ob[i].name.Length + 3;
                }
            }

            if (!bHolding)
            {
                szActionDescription += "Nothing at all";
            }

            szActionDescription += "\n";

            if (wearingSCUBA)
            {
                szActionDescription += "(You're wearing the " + ob[5].name + ")\n";
            }
        }

        /// <summary>
        /// Puts a carried object into the current room. MapNounToObject is given 27, so a shared
        /// noun resolves to the version being held; for example, GUN finds the empty spear gun 7
        /// once the loaded one has been fired.
        /// </summary>
        void verb_drop(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            int objIndex = MapNounToObject(noun, 27);
            if (ob[objIndex].room != 27)
            {
                szActionDescription += "You aren't carrying it!\n";
                return;
            }

            szActionDescription += "Ok\n";
            ob[objIndex].room = cp;

            // Dropping the worn outfit also takes it off. Doing so in any water room (the same
            // rooms drown calls sea water) kills the player.
            if ((objIndex == 5) && (wearingSCUBA)) // dropping SCUBA gear while wearing it
            {
                wearingSCUBA = false;
                if (cp == 2 && p[cp].exit[3] == 0 || (cp == 3) || (cp == 4) || (cp == 5) || (cp == 25))
                {
                    drown();
                }
            }
        }

        /// <summary>
        /// The noun is ignored; every LOOK gives the same line.
        /// </summary>
        void verb_look(NounType noun)
        {
            szActionDescription += "You see nothing special.\n";
        }

        /// <summary>
        /// Handles OPEN and UNLOCK. The oyster needs the dagger and gives up the pearl once; the
        /// hatch and the gate need the key; any other noun gets the keyhole message.
        /// </summary>
        void verb_open(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            switch (noun)
            {
                case NounType.OYST:
                    {
                        // if oyster is in room
                        if (ob[18].room != cp)
                        {
                            szActionDescription += "You don't see it here.\n";
                        }
                        // if you don't have some way of opening it
                        else if (ob[16].room != 27)
                        {
                            szActionDescription += "You need something to open the small " + noun_str + " with.\n";
                        }
                        // if the oyster has already been opened
                        else if (ob[19].room != 0)
                        {
                            szActionDescription += "It's empty.\n";
                        }
                        // otherwise, give pearl to player
                        else
                        {
                            szActionDescription += "The oyster opens up, a pearl rolls to the west, and the oyster promptly snaps\nshut again.\n";
                            // Room 17 is the foot of the gateway, which lies west of the oyster's
                            // room 14, matching the message.
                            ob[19].room = 17;
                        }

                        return;
                    }
                case NounType.HATC:
                case NounType.GATE:
                    {
                        // if player does not have key
                        if (ob[21].room != 27)
                        {
                            szActionDescription += "You don't have a key!\n";
                        }
                        else
                        {
                            // hatch
                            if (noun == NounType.HATC)
                            {
                                // hatch is here
                                if (ob[1].room != cp)
                                {
                                    szActionDescription += "You don't see it here.\n";
                                }
                                else
                                {
                                    szActionDescription += "The downward hatch is now open.\n";
                                    // The hatch object leaves play, and the room where it was
                                    // found gains a way down to the score room 6; since the hatch
                                    // starts in room 1 and cannot be taken, verb_save stores this
                                    // as p[1].exit[5].
                                    ob[1].room = 0;
                                    p[cp].exit[5] = 6;
                                }
                            }
                            // gate
                            else
                            {
                                // gate is here
                                if (ob[23].room != cp)
                                {
                                    szActionDescription += "You don't see it here.\n";
                                }
                                // gate is rusted shut
                                else if (!oiledGate)
                                {
                                    szActionDescription += "Sorry, the door seems to be rusted shut.\n";
                                }
                                else
                                {
                                    // The message reuses the typed verb, so "open" reads "opened"
                                    // and "unlock" reads "unlocked".
                                    szActionDescription += "The gateway to the north is now " + verb_str + "ed.\n";
                                    ob[23].room = 0;
                                    // In the open state the gate object is gone and there is a
                                    // north exit to the treasure room 18; verb_save records this
                                    // through p[17].exit[0].
                                    p[cp].exit[0] = 18;
                                }
                            }
                        }
                        return;
                    }
            }

            szActionDescription += "Sorry, no keyhole in a " + noun_str + "!\n";
        }

        /// <summary>
        /// Jumping is the only link between the cliff edge 12 and the cliff bottom 14, which have
        /// no ordinary exits between them. From 14, the trampoline there bounces the player up to
        /// 12. From 12, the fall is survived only if the trampoline has already been thrown down to
        /// 14.
        /// </summary>
        void verb_jump()
        {
            if ((cp == 14) && (ob[17].room == cp))
            {
                szActionDescription += "Boiiiing!\n";
                cp = 12;
            }
            else if (cp != 12)
            {
                szActionDescription += "Ok.  Isn't this fun???!?\n";
            }
            else
            {
                szActionDescription += "Aaaaahhhhh!\n";
                if (ob[17].room != 14)
                {
                    szActionDescription += "You're smashed to bits from the fall!  You're dead!\n";
                    lose();
                }
                else
                {
                    szActionDescription += "You fall through the air, and land safely on the trampoline.\n";
                    cp = 14;
                }
            }
        }

        /// <summary>
        /// Puts on the outfit, which must be carried. Wearing only sets the flag; the object stays
        /// in the inventory.
        /// </summary>
        void verb_wear(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if ((noun != NounType.OUTF) && (noun != NounType.SCUB))
            {
                szActionDescription += "You can't wear a " + noun_str + "!\n";
                return;
            }

            if (ob[5].room != 27)
            {
                szActionDescription += "You aren't carrying it!\n";
                return;
            }

            if (wearingSCUBA)
            {
                szActionDescription += "You're already wearing it.\n";
                return;
            }

            szActionDescription += "Ok\n";
            wearingSCUBA = true;
        }

        /// <summary>
        /// The wand has an effect only in the room holding the cave-in (object 15). There it
        /// removes the cave-in and opens the way up to room 11.
        /// </summary>
        void verb_wave(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.WAND)
            {
                szActionDescription += "You can't wave a " + noun_str + "!\n";
                return;
            }

            if (ob[14].room != 27)
            {
                szActionDescription += "You don't have a " + noun_str + ".\n";
                return;
            }

            if (ob[15].room != cp)
            {
                szActionDescription += "Ok.  Isn't this exciting???!?\n";
                return;
            }

            szActionDescription += "BAAAAAAAAM!\nThe blaster wand disintegrated the cave-in!\n";
            ob[15].room = 0;
            p[cp].exit[4] = 11;
        }

        /// <summary>
        /// Loads the reactor. The carried plutonium leaves play, and the empty reactor 3 is
        /// replaced by the loaded reactor 4 in the same room; verb_press later looks for the loaded
        /// reactor in room 19.
        /// </summary>
        void verb_insert(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.PLUT)
            {
                szActionDescription += "Sorry, a  " + noun_str + " is not " + verb_str + "able.\n";
                return;
            }

            if (ob[26].room != 27)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }

            if (ob[3].room != cp)
            {
                szActionDescription += "There's no place to insert it!\n";
                return;
            }

            szActionDescription += "Ok\n";
            ob[3].room = 0;
            ob[4].room = cp;
            ob[26].room = 0;
        }

        /// <summary>
        /// GO with a noun passes through curtains and the cave instead of following exits. CAVE
        /// uses object 9, which starts in room 5, and leads to the air room 26. DARK needs the lamp
        /// to be carried and leads to room 8. LIGH moves the player back and forth between rooms 18
        /// and 20.
        /// </summary>
        void verb_go(NounType noun)
        {
            switch (noun)
            {
                case NounType.none:
                    szActionDescription += "Go where?\n";
                    return;
                case NounType.CAVE:
                    if (ob[9].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                    }
                    else
                    {
                        szActionDescription += "The cave seems to be air pressurized....\n";
                        cp = 26;
                    }
                    return;
                case NounType.DARK:
                    if (ob[12].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                    }
                    else if (ob[11].room != 27)
                    {
                        szActionDescription += "You can't get through the impenetrable darkness ... yet!\n";
                    }
                    else
                    {
                        cp = 8;
                    }
                    return;
                case NounType.LIGH:
                    if (ob[25].room != cp)
                    {
                        szActionDescription += "You don't see it here.\n";
                    }
                    else if (cp == 20)
                    {
                        cp = 18;
                        ob[25].room = 18;
                    }
                    else
                    {
                        cp = 20;
                        ob[25].room = 20;
                    }
                    return;
            }

            szActionDescription += "You can't go to a " + noun_str + "!!!\n";
        }

        /// <summary>
        /// Oils the gate. The oil check comes first, so without the can the player hears about the
        /// oil even when no noun was given.
        /// </summary>
        void verb_oil(NounType noun)
        {
            if (ob[22].room != 27)
            {
                szActionDescription += "You don't have any oil.\n";
            }
            else if (noun == NounType.none)
            {
                verb_what();
            }
            else if (noun != NounType.GATE)
            {
                szActionDescription += "You can't oil a " + noun_str + "!\n";
            }
            else if (ob[23].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
            }
            else
            {
                szActionDescription += "Ok.  The gate is now slippery.\n";
                oiledGate = true;
            }
        }

        void verb_kill()
        {
            szActionDescription += "Be more specific as to how.\n";
        }

        /// <summary>
        /// Throwing the trampoline while holding it at the cliff edge sends it down to the cliff
        /// bottom 14, where verb_jump looks for it. Any other throw acts exactly like DROP,
        /// including its messages.
        /// </summary>
        void verb_throw(NounType noun)
        {
            if ((noun == NounType.TRAM) && (ob[17].room == 27) && (cp == 12))
            {
                szActionDescription += "The " + ob[17].name + " goes over the cliff's edge, and is below you.\n";
                ob[17].room = 14;
            }
            else
            {
                verb_drop(noun);
            }
        }

        /// <summary>
        /// Reveals the passage east from room 15 to the secret room 16. Once opened, that exit is
        /// nonzero, so a second search finds nothing. verb_help also reads this exit to choose its
        /// hint.
        /// </summary>
        void verb_search()
        {
            if ((cp == 15) && (p[cp].exit[2] == 0))
            {
                szActionDescription += "You found a passage going east.\n";
                p[cp].exit[2] = 16;
            }
            else
            {
                szActionDescription += "You find nothing special.\n";
            }
        }

        /// <summary>
        /// Fires whenever the loaded spear gun is carried, even if no noun was given. The loaded
        /// gun is replaced in the inventory by the empty one, and the shark dies only if it is in
        /// the current room. With the shark gone, move_dir no longer blocks the way down from its
        /// room.
        /// </summary>
        void verb_shoot()
        {
            if (ob[6].room != 27)
            {
                szActionDescription += "You have nothing to shoot!\n";
            }
            else
            {
                ob[6].room = 0;
                ob[7].room = 27;
                if (ob[8].room != cp)
                {
                    szActionDescription += "Shoom!\n";
                }
                else
                {
                    szActionDescription += "Direct hit!  The shark is gone and dead!\n";
                    ob[8].room = 0;
                }
            }
        }

        /// <summary>
        /// Works out dry land from the room number: the submarine 1, rooms above 5 except 25, and
        /// the airlock while its west exit still leads to 1. Everything else counts as water: rooms
        /// 3 to 5, room 25 and the flooded airlock.
        /// </summary>
        void verb_swim()
        {
            if ((cp == 1) || ((cp > 5) && (cp != 25)) || ((cp == 2) && (p[cp].exit[3] == 1)))
            {
                szActionDescription += "I think swimming is best performed in water.\n";
            }
            else
            {
                szActionDescription += "You already are swimming!\n";
            }
        }

        /// <summary>
        /// Reports the treasure count mid-game; show_score supplies the first half of the sentence.
        /// </summary>
        void verb_score()
        {
            show_score();
            szActionDescription += "but haven't won the game ... yet.\n";
        }

        /// <summary>
        /// Handles the two buttons. The red button is used whenever it is in the room. Otherwise
        /// the start button must be here, and pressing it wins only once the loaded reactor 4 is in
        /// room 19.
        /// </summary>
        void verb_press(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.BUTT)
            {
                szActionDescription += "Sorry, a " + noun_str + " is unpressable.\n";
                return;
            }

            if (ob[29].room == cp)
            {
                szActionDescription += "Whoosh!\n";
                // The red button switches the airlock between two states: open west to the
                // submarine with no east exit, or flooded with an east exit to the water room 3
                // and no way west. Flooding without the outfit drowns the player at once.
                if (p[cp].exit[3] == 1)
                {
                    p[cp].exit[3] = 0;
                    p[cp].exit[2] = 3;
                    if (!wearingSCUBA)
                    {
                        drown();
                    }
                }
                else
                {
                    p[cp].exit[3] = 1;
                    p[cp].exit[2] = 0;
                }
                return;
            }

            // if either start button is not here
            if (ob[2].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
            }
            // if reactor is not loaded
            else if (ob[4].room != 19)
            {
                szActionDescription += "Nothing happened.  Strange....\n";
            }
            else
            {
                szActionDescription += "The submarine amazingly starts, and leaves!\n";
                show_score();
                szActionDescription += "and HAVE won this game!!\n";
                adventure_over();
            }
        }

        /// <summary>
        /// Gives one hint chosen by progress. The search hint comes first, until room 15's east
        /// passage is found. After that, the mirror hint shows while the mirror is in the player's
        /// room, and the INSERT hint otherwise.
        /// </summary>
        void verb_help()
        {
            if (p[15].exit[2] == 0)
            {
                szActionDescription += "I know how to search for secret passages.\n";
            }
            else if (ob[10].room == cp)
            {
                szActionDescription += "Careful, you wouldn't want 7 years' bad luck....\n";
            }
            else
            {
                szActionDescription += "I know the verb INSERT.  Don't get any funny ideas.\n";
            }
        }

        /// <summary>
        /// Breaks the mirror after asking, in a modal WithWhatPrompt, what to use. The reply must
        /// be GUN or start with SPEA, in any case, and the empty spear gun 7 must be carried; the
        /// loaded one does not count. Success removes the mirror and opens a way north from the
        /// current room to room 7.
        /// </summary>
        void verb_break(NounType noun)
        {
            if (noun == NounType.none)
            {
                verb_what();
                return;
            }

            if (noun != NounType.MIRR)
            {
                szActionDescription += "Sorry, you can't break a " + noun_str + ".\n";
                return;
            }

            if (ob[10].room != cp)
            {
                szActionDescription += "You don't see it here.\n";
                return;
            }

            WithWhatPrompt dialog = new WithWhatPrompt();
            dialog.ShowDialog();

            if (
                (dialog.Response.ToUpper() != "GUN") &&
                ((dialog.Response.Length < 4) || (dialog.Response.ToUpper().Substring(0, 4) != "SPEA")))
            {
                szActionDescription += "Sorry, it didn't work.\n";
                return;
            }

            if (ob[7].room != 27)
            {
                szActionDescription += "You aren't carrying it!\n";
                return;
            }

            szActionDescription += "Crash!  The mirror is gone, and there's a new hole in the wall of the cave.\n";
            ob[10].room = 0;
            // The mirror starts in room 26 and cannot be taken, so this is the exit that verb_save
            // records as p[26].exit[0].
            p[cp].exit[0] = 7;
        }

        /// <summary>
        /// Writes the game as plain text, one value per line: the room of every object in index
        /// order, then the seven exits that commands change, then cp and the two flags. verb_load
        /// reads the values back in this same order, so any change here must be matched there. Does
        /// nothing after the game is over, because the input box is hidden then.
        /// </summary>
        internal void verb_save()
        {
            if (textBox1.Visibility != Visibility.Visible)
            {
                return;
            }

            SaveFileDialog dlgSaveGame = new SaveFileDialog();

            dlgSaveGame.DefaultExt = ".sav";
            dlgSaveGame.Filter = "Save files (.sav)|*.sav";

            // ShowDialog returns a nullable bool, and only true means a file name was chosen; a
            // cancel leaves everything untouched.
            Nullable<bool> result = dlgSaveGame.ShowDialog();

            if (result == true)
            {
                string szPathname = dlgSaveGame.FileName;
                StreamWriter fileout;
                try
                {
                    fileout = new StreamWriter(szPathname);
                }
                catch (Exception e)
                {
                    szActionDescription += "Error creating file \"" + szPathname + "\":\n" + e.Message + "\n";
                    return;
                }

                for (int i = 0; i < ob.Length; i++)
                {
                    fileout.WriteLine(ob[i].room);
                }

                // These are the exits changed by the red button (two values), the hatch, the gate,
                // the wand, the search and the mirror, in the order verb_load expects.
                fileout.WriteLine(p[2].exit[3]);
                fileout.WriteLine(p[2].exit[2]);
                fileout.WriteLine(p[1].exit[5]);
                fileout.WriteLine(p[17].exit[0]);
                fileout.WriteLine(p[10].exit[4]);
                fileout.WriteLine(p[15].exit[2]);
                fileout.WriteLine(p[26].exit[0]);

                fileout.WriteLine(cp);
                // Booleans are written in their ToString form, True or False, which bool.Parse
                // accepts on load.
                fileout.WriteLine(wearingSCUBA);
                fileout.WriteLine(oiledGate);

                fileout.Flush();
                fileout.Close();
            }
        }

        /// <summary>
        /// Loading entry point. If a load succeeds after the game has ended, it shows the input box
        /// again and re-enables saving. The header is rebuilt and a redraw requested whether or not
        /// the load worked.
        /// </summary>
        internal void LoadGame()
        {
            if (verb_load())
            {
                if (textBox1.Visibility != Visibility.Visible)
                {
                    textBox1.Visibility = Visibility.Visible;
                    textBox1.Focus();
                    if (owner != null)
                    {
                        owner.EnableSaveGameMenuItem(true);
                    }
                }
            }

            show_room();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Replaces the current state with a file written by verb_save. Returns true only when
        /// every value was read. A cancelled dialog changes nothing, and a file that cannot be
        /// opened only adds a log message; both return false.
        /// </summary>
        bool verb_load()
        {
            OpenFileDialog dlgOpenGame = new OpenFileDialog();

            dlgOpenGame.DefaultExt = ".sav";
            dlgOpenGame.Filter = "Save files (.sav)|*.sav";

            Nullable<bool> result = dlgOpenGame.ShowDialog();
            if (result == true)
            {
                string szPathname = dlgOpenGame.FileName;
                StreamReader filein;
                try
                {
                    filein = new StreamReader(szPathname);
                }
                catch (Exception e)
                {
                    szActionDescription += "Could not open \"" + szPathname + "\":\n" + e.Message + "\n";
                    return false;
                }

                // Values are assigned as they are read, so a short or malformed file leaves the
                // game partly overwritten; the catch therefore ends the game instead of letting
                // play go on. At end of file ReadLine returns null, on which int.Parse throws, and
                // that also lands here.
                try
                {
                    string szThisLine;

                    for (int i = 0; i < ob.Length; i++)
                    {
                        szThisLine = filein.ReadLine();
                        ob[i].room = int.Parse(szThisLine);
                    }

                    szThisLine = filein.ReadLine();
                    p[2].exit[3] = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    p[2].exit[2] = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    p[1].exit[5] = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    p[17].exit[0] = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    p[10].exit[4] = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    p[15].exit[2] = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    p[26].exit[0] = int.Parse(szThisLine);

                    szThisLine = filein.ReadLine();
                    cp = int.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    wearingSCUBA = bool.Parse(szThisLine);
                    szThisLine = filein.ReadLine();
                    oiledGate = bool.Parse(szThisLine);

                    filein.Close();

                    return true;
                }
                catch (Exception e)
                {
                    filein.Close();
                    szActionDescription += "Error reading \"" + szPathname + "\":\n" + e.Message + "\n";
                    adventure_over();
                }
            }

            return false;
        }

        /// <summary>
        /// Ends the game at the player's request and reports the score.
        /// </summary>
        void verb_quit()
        {
            szActionDescription += "Coward!\n";
            show_score();
            szActionDescription += "and didn't have TIME to win!\n\n";
            adventure_over();
        }

        /// <summary>
        /// Counts the treasures lying in the score room 6: the necklace, dagger, pearl, rug, coins
        /// and chest. Treasures that are carried do not count; they must be dropped there.
        /// </summary>
        void show_score()
        {
            int score = 0;
            if (ob[13].room == 6) score++;
            if (ob[16].room == 6) score++;
            if (ob[19].room == 6) score++;
            if (ob[20].room == 6) score++;
            if (ob[24].room == 6) score++;
            if (ob[28].room == 6) score++;
            szActionDescription += "You scored " + score + " out of a possible 6 treasures,\n";
        }

        /// <summary>
        /// Shared path for every death: the score, then the lost message, then the game is closed.
        /// </summary>
        void lose()
        {
            show_score();
            szActionDescription += "and have * L O S T ! ! *\n\n";
            adventure_over();
        }

        /// <summary>
        /// Stops play by hiding textBox1, which also stops DrawContents from drawing the prompt and
        /// makes verb_save do nothing. LoadGame is the path that shows the box again.
        /// </summary>
        void adventure_over()
        {
            textBox1.Visibility = Visibility.Hidden;
            if (owner != null)
            {
                owner.EnableSaveGameMenuItem(false);
            }
        }
    }
}
