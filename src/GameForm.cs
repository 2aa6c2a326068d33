/*
 * Runs a board game in a Windows Forms window, with the whole game held in one State object. At
 * startup the state is loaded from a per-user save file, or a new game is started when loading or
 * validation fails. Each player action goes through Do, which runs a Rules call on the state,
 * validates it, then calls RefreshGame. RefreshGame writes the state back to disk, repaints the
 * board and rebuilds the side panel from the current phase. Export, import and the autosave share
 * one JSON serializer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Web.Script.Serialization;

public class GameForm:Form{
 State s; Board board; FlowLayoutPanel side; Label stats; bool sound;
 JavaScriptSerializer json=new JavaScriptSerializer();
 /// <summary>
 /// Autosave folder under local application data; the constructor creates it before save.json is
 /// read, and RefreshGame writes there.
 /// </summary>
 string dir=Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"Veltarel","LastDiscipleBoard");
 static Color bg=Color.FromArgb(12,22,38),gold=Color.FromArgb(230,196,133);
 // The side labels share these two fonts: a label disposed at a refresh does not dispose its font.
 static Font titleFont=new Font("Georgia",15),textFont=new Font("Segoe UI",10);
 public GameForm(){ Text="The Last Disciple — Jonah Whitfield | Veltarel.example";Width=1440;Height=940;MinimumSize=new Size(1000,700);BackColor=bg;ForeColor=Color.White;Font=new Font("Segoe UI",10);
 try{Icon=Icon.ExtractAssociatedIcon(Application.ExecutablePath);}catch{}
 Directory.CreateDirectory(dir);
 // Any failure here (missing file, bad JSON or Validate throwing) falls back to a new game seeded
 // from the tick count. The uint cast wraps a negative tick count instead of rejecting it.
 try{s=json.Deserialize<State>(File.ReadAllText(Path.Combine(dir,"save.json")));Rules.Validate(s);}catch{s=Rules.Start((uint)Environment.TickCount);}
 FlowLayoutPanel top=new FlowLayoutPanel{Dock=DockStyle.Top,Height=58,Padding=new Padding(8),BackColor=bg};Controls.Add(top);
 AddButton(top,"New expedition",delegate{if(MessageBox.Show("Start over? Export a save first to keep this expedition.","New expedition",MessageBoxButtons.YesNo)==DialogResult.Yes){s=Rules.Start((uint)Environment.TickCount);RefreshGame();}});
 AddButton(top,"Rules",delegate{ShowText("Rules",File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"RULES.txt")));});
 AddButton(top,"Save as…",delegate{using(SaveFileDialog d=new SaveFileDialog{Filter="Game save|*.json",FileName="Last-Disciple-Save.json"})if(d.ShowDialog()==DialogResult.OK)File.WriteAllText(d.FileName,json.Serialize(s));});
 // Files over 200000 bytes are refused before reading. The loaded state replaces s only after
 // Validate passes, so a bad file leaves the current game in place and only shows the exception
 // message.
 AddButton(top,"Load…",delegate{using(OpenFileDialog d=new OpenFileDialog{Filter="Game save|*.json"})if(d.ShowDialog()==DialogResult.OK){try{if(new FileInfo(d.FileName).Length>200000)throw new Exception("Save too large.");State n=json.Deserialize<State>(File.ReadAllText(d.FileName));Rules.Validate(n);s=n;RefreshGame();}catch(Exception ex){MessageBox.Show(ex.Message);}}});
 AddButton(top,"Sound on/off",delegate{sound=!sound;MessageBox.Show(sound?"Sound on":"Sound off");});
 AddButton(top,"Journal",delegate{ShowText("Expedition journal",string.Join(Environment.NewLine+Environment.NewLine,s.log));});
 Panel body=new Panel{Dock=DockStyle.Fill};Controls.Add(body);body.BringToFront();
 side=new FlowLayoutPanel{Dock=DockStyle.Right,Width=325,AutoScroll=true,FlowDirection=FlowDirection.TopDown,WrapContents=false,Padding=new Padding(8),BackColor=bg};body.Controls.Add(side);
 Panel center=new Panel{Dock=DockStyle.Fill};body.Controls.Add(center);center.BringToFront();
 stats=new Label{Dock=DockStyle.Top,Height=58,ForeColor=gold,TextAlign=ContentAlignment.MiddleCenter};center.Controls.Add(stats);
 // A click on a board space takes the same path as the Move figure button, with the clicked number
 // as the step count.
 board=new Board();board.SpaceClicked+=delegate(int n){Do(delegate{Rules.Move(s,n);});};center.Controls.Add(board);board.BringToFront();
 // body is brought to the front last, so it is docked after the top bar and credit line and fills
 // only the space they leave.
 Label credit=new Label{Dock=DockStyle.Bottom,Height=30,Text="Based on The Last Disciple by Jonah Whitfield • www.veltarel.example",TextAlign=ContentAlignment.MiddleCenter,ForeColor=gold};Controls.Add(credit);credit.BringToFront();body.BringToFront();RefreshGame();
}
/// <summary>
/// A button created with enabled false is shown but cannot be clicked.
/// </summary>
void AddButton(Control p,string text,Action action,bool enabled=true){
 Button b=new Button{Text=text,AutoSize=true,MinimumSize=new Size(80,40),BackColor=Color.FromArgb(31,47,69),ForeColor=Color.White,FlatStyle=FlatStyle.Flat,Enabled=enabled,Margin=new Padding(4)};
 b.Click+=delegate{action();};p.Controls.Add(b);
}
/// <summary>
/// MaximumSize with height 0 makes AutoSize wrap the text at 290 pixels while letting the height
/// grow.
/// </summary>
void Label(string t,bool title=false){side.Controls.Add(new Label{Text=t,Width=290,AutoSize=true,MaximumSize=new Size(290,0),ForeColor=title?gold:Color.White,Font=title?titleFont:textFont,Margin=new Padding(4,7,4,7)});}
/// <summary>
/// If the action or validation throws, the message is shown and RefreshGame is skipped, so that
/// step is neither saved nor redrawn.
/// </summary>
void Do(Action action){try{action();Rules.Validate(s);RefreshGame();}catch(Exception ex){MessageBox.Show(ex.Message,"The Last Disciple");}}
void RefreshGame(){
 // The state is written to a .tmp file first and then swapped in with Replace or Move, so a failed
 // write does not leave a half-written save.json. A save error goes to the title bar rather than a
 // dialog.
 try{string path=Path.Combine(dir,"save.json");File.WriteAllText(path+".tmp",json.Serialize(s));if(File.Exists(path))File.Replace(path+".tmp",path,null);else File.Move(path+".tmp",path);}catch(Exception ex){Text="The Last Disciple — save failed: "+ex.Message;}
 board.S=s;board.Invalidate();stats.Text="THE LAST DISCIPLE  |  Round "+s.round+"/60  |  Hope "+s.hope+"/15  |  Pressure "+s.pressure+"/18\nSupplies "+s.supply+"/20  |  Bible restored "+s.restored.Count+"/12";
 // The panel is rebuilt from scratch on each refresh, so the old controls are disposed. Suspending
 // layout makes the panel lay out once, at ResumeLayout.
 side.SuspendLayout();foreach(Control c in side.Controls.Cast<Control>().ToArray()){side.Controls.Remove(c);c.Dispose();}
 // A position splits into world and space type in groups of six: position 14 gives world 2, type
 // 2. The lap is shown counting from 1.
 Hero h=s.heroes[s.active];Label(h.name+"'s journey",true);Label(Rules.Worlds[h.pos/6]+" / "+Rules.Types[h.pos%6]+" / circuit "+(h.lap+1),false);
 if(s.phase=="won"||s.phase=="lost"){Label(s.phase=="won"?"THE BIBLE IS WHOLE":"EXPEDITION ENDED",true);Label(s.log.Last(),false);}else if(s.phase=="roll"){ AddButton(side,"Roll the die",delegate{Do(delegate{Rules.Roll(s);if(sound)System.Media.SystemSounds.Asterisk.Play();});});}
 else if(s.phase=="move"){Label("LAST DISCIPLE  [ "+s.die+" ]",true);Label("Move 1–"+s.maxMove+" clockwise. You can also click a board space.",false);NumericUpDown n=new NumericUpDown{Minimum=1,Maximum=s.maxMove,Value=1,Width=100};side.Controls.Add(n);AddButton(side,"Move figure",delegate{Do(delegate{Rules.Move(s,(int)n.Value);});});}
 else{int section=Rules.Available(s);Label(section<0?"No section available here on this circuit.":Rules.Sections[section]+" — cost "+Rules.Cost(s,section)+" supplies",false);AddButton(side,"Recover section",delegate{Do(delegate{Rules.Recover(s);});},section>=0&&!(s.supply<Rules.Cost(s,section)));AddButton(side,"End turn",delegate{Do(delegate{Rules.End(s);});});Label("Help another companion: 1 supply, +2 next-roll movement.",false);
  // target copies i so each Help delegate keeps its own index. Help is enabled only when no help
  // has been given yet and supplies remain.
  for(int i=0;i<Rules.Names.Length;i++)if(i!=s.active){int target=i;AddButton(side,"Help "+Rules.Names[i],delegate{Do(delegate{Rules.Help(s,target);});},!s.helped&&s.supply>0);}}
 Label("ALLIES",true);
 // n is copied for the same reason. Guide can be played only in the move phase, and no card can be
 // played once the game is won or lost.
 for(int i=0;i<s.hand.Count;i++){int n=i;string c=s.hand[i];Label(c+" — "+Rules.AllyText(c),false);AddButton(side,"Play "+c,delegate{Do(delegate{Rules.Card(s,n);});},s.phase!="won"&&s.phase!="lost"&&(c!="Guide"||s.phase=="move"));}
 Label(s.lastTitle,true);Label(s.lastText,false);
 Label("YOUR COMPANIONS",true);
 for(int i=0;i<s.heroes.Count;i++){Hero hero=s.heroes[i];Label(hero.name+" • "+Rules.Worlds[hero.pos/6]+" • circuit "+(hero.lap+1)+" • carrying "+hero.bag.Count+" • boost +"+hero.boost,false);}
 side.ResumeLayout();
}
/// <summary>
/// The dialog is modal and disposed when it closes.
/// </summary>
void ShowText(string title,string text){using(Form f=new Form{Text=title,Width=760,Height=700,StartPosition=FormStartPosition.CenterParent}){f.Controls.Add(new TextBox{Multiline=true,ReadOnly=true,ScrollBars=ScrollBars.Vertical,Dock=DockStyle.Fill,Text=text,Font=new Font("Segoe UI",11)});f.ShowDialog(this);}}
/// <summary>
/// An exception thrown while building or running the form is reported in a message box rather than
/// ending the program unhandled.
/// </summary>
[STAThread]public static void Main(){Application.EnableVisualStyles();Application.SetCompatibleTextRenderingDefault(false);try{Application.Run(new GameForm());}catch(Exception ex){MessageBox.Show("Could not start The Last Disciple. Keep the assets folder beside the program.\n\n"+ex.Message);}}
}
