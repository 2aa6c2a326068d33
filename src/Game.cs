using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public class Hero { public string name; public int pos, lap, boost; public List<int> bag = new List<int>(); }
public class State {
  /// <summary>
  /// Phase runs roll, then move, then action, then back to roll through End; "won" and "lost" stop
  /// play. Validate rejects a state whose v is not 1. The rng field is the only source of
  /// randomness, so one seed replays the same game.
  /// </summary>
  public uint rng; public int v=1; public string phase="roll"; public int die, maxMove, active=0, round=1, turn=1, hope=12, pressure=0, supply=8; public bool helped;
  public List<Hero> heroes=new List<Hero>(); public List<int> found=new List<int>(), restored=new List<int>(), events=new List<int>();
  public List<string> hand=new List<string>{"Shelter","Cache"}, log=new List<string>(); public string lastTitle="A shared mission", lastText="Recover twelve sections and deliver them to the Starship Church.";
}
public static class Rules {
  public static string[] Names={"John","Karesh","Sera","Lys"}, Worlds={"Proxima","Luna","Mars","Europa","Earth","Titan"};
  public static string[] Sections={"Law","History","Poetry & Wisdom","Major Prophets","Minor Prophets","Gospels","Acts","Pauline Letters I","Pauline Letters II","General Letters I","General Letters II","Revelation"};
  public static string[] Allies={"Guide","Shelter","Cache","Courier","Witness"};
  public static string[] Types={"Archive","Supplies","Ally","Sanctuary","Encounter","Passage"};
  public static string[] Titles={"Hidden congregation","Patrol checkpoint","Merchant convoy","False papers","Signal intercepted","Engine repairs","Songs beneath the ice","Raided refuge","Quiet passage","Shared rations","Enforcer sweep","Words remembered"};
  public static string[] Texts={"Believers shelter your crew. Hope +2.","Concordat patrols tighten the route. Pressure +2.","A friendly merchant shares supplies. Supplies +3.","A forged manifest buys time. Pressure -2.","Your broadcast is traced. Pressure +2; hope -1.","The ship needs replacement parts. Supplies -2.","A hidden church sings together. Hope +2; pressure -1.","The crew must scatter. Hope -2; pressure +1.","A navigator finds a safe route. Pressure -1.","The community feeds your companions. Supplies +2.","Patrols search the colony. Pressure +2.","A believer remembers a missing passage. Hope +1."};
  /// <summary>
  /// Each row holds one event's change to hope, pressure and supply, in that order, and is indexed
  /// the same way as Titles and Texts.
  /// </summary>
  static int[,] Delta={{2,0,0},{0,2,0},{0,0,3},{0,-2,0},{-1,2,0},{0,0,-2},{2,-1,0},{-2,1,0},{0,-1,0},{0,0,2},{0,2,0},{1,0,0}};
  /// <summary>
  /// The multiply-add step wraps modulo 2^32 through uint overflow, and the remainder maps the
  /// result into 0..n-1. For example, Rand(s,6) gives 0..5, so Roll's die is 1..6.
  /// </summary>
  public static int Rand(State s,int n){s.rng=s.rng*1664525+1013904223;return (int)(s.rng%(uint)n);}
  /// <summary>
  /// Fisher–Yates shuffle: each position i swaps with a random index in 0..i, drawing from the
  /// shared rng.
  /// </summary>
  static void Shuffle(State s,List<int> a){for(int i=a.Count-1;i>0;i--){int j=Rand(s,i+1);int t=a[i];a[i]=a[j];a[j]=t;}}
  public static State Start(uint seed){var s=new State{rng=seed};foreach(var n in Names)s.heroes.Add(new Hero{name=n});s.events=Enumerable.Range(0,Titles.Length).ToList();Shuffle(s,s.events);Log(s,"The Starship Church sets out. Recover twelve sections and bring the whole Bible home.");return s;}
  /// <summary>
  /// The log keeps at most the 100 newest entries by dropping the oldest.
  /// </summary>
  static void Log(State s,string t){s.log.Add(t);if(s.log.Count>100)s.log.RemoveAt(0);}
  static void Need(State s,string p){if(s.phase!=p)throw new Exception("That action is not available now.");}
  /// <summary>
  /// Clamps hope to 0..15, supply to 0..20 and pressure to at least 0 before testing for the end.
  /// Victory is tested first, so delivering the last section wins even on a turn where hope reaches
  /// 0.
  /// </summary>
  static void Check(State s){s.hope=Math.Max(0,Math.Min(15,s.hope));s.supply=Math.Max(0,Math.Min(20,s.supply));s.pressure=Math.Max(0,s.pressure);if(s.restored.Count==Sections.Length){s.phase="won";Log(s,"The Bible is whole. Together, you carry the Word to the ends of the universe.");}else if(s.hope==0||s.pressure>=18){s.phase="lost";Log(s,"The expedition must withdraw. The pages you saved keep hope alive.");}}
  /// <summary>
  /// The boost is spent on this roll, and Lys (index 3) adds 1. For example, a die of 4 with boost
  /// 2 for Lys gives maxMove 7.
  /// </summary>
  public static void Roll(State s){Need(s,"roll");var h=s.heroes[s.active];s.die=1+Rand(s,6);s.maxMove=s.die+h.boost+(s.active==3?1:0);h.boost=0;s.phase="move";Log(s,h.name+" rolls "+s.die+"; move 1–"+s.maxMove+" spaces.");}
  /// <summary>
  /// Sections count as restored only when a carrying hero delivers them, and each delivery with a
  /// non-empty bag adds 1 hope.
  /// </summary>
  static void Deliver(State s,Hero h){if(h.bag.Count>0){s.restored.AddRange(h.bag);Log(s,h.name+" delivers "+string.Join(", ",h.bag.Select(i=>Sections[i]))+".");h.bag.Clear();s.hope++;}}
  /// <summary>
  /// Movement goes one space at a time, so crossing space 0 counts a lap, delivers and pays
  /// supplies even without stopping there. For example, from 34 a move of 3 visits 35, 0 (lap,
  /// delivery, +2 supplies) and then 1.
  /// </summary>
  public static void Move(State s,int n){Need(s,"move");if(n<1||n>s.maxMove)throw new Exception("Choose a legal distance.");var h=s.heroes[s.active];for(int i=0;i<n;i++){h.pos=(h.pos+1)%36;if(h.pos==0){h.lap++;Deliver(s,h);s.supply+=2;Log(s,h.name+" begins circuit "+(h.lap+1)+". Supplies +2.");}}
    // The space kind is pos%6, the same index Board uses for its letters. Kind 0 is handled by
    // Recover, and kind 5 has no effect.
    s.phase="action";int k=h.pos%6;
    if(k==1){s.supply+=2;Log(s,"Supply cache: +2 supplies.");}
    if(k==2){var a=Allies[Rand(s,Allies.Length)];s.lastTitle=a;s.lastText=AllyText(a);if(s.hand.Count<6){s.hand.Add(a);Log(s,"An ally joins: "+a+".");}else Log(s,"Ally hand is full (6).");}
    // John (index 0) gains 3 hope at a sanctuary instead of 2.
    if(k==3){s.hope+= s.active==0?3:2;s.pressure--;Log(s,"Sanctuary: hope renewed; pressure -1.");}
    // The event deck refills and reshuffles once it is empty. Sera (index 2) reduces only a
    // pressure gain, by 1, while losses pass through the Min term unchanged. For example, +2
    // becomes +1 and -1 stays -1.
    if(k==4){if(s.events.Count==0){s.events=Enumerable.Range(0,Titles.Length).ToList();Shuffle(s,s.events);}int e=s.events[0];s.events.RemoveAt(0);s.lastTitle=Titles[e];s.lastText=Texts[e];s.hope+=Delta[e,0];s.pressure+=Math.Max(0,Delta[e,1]-(s.active==2&&Delta[e,1]>0?1:0))+Math.Min(0,Delta[e,1]);s.supply+=Delta[e,2];Log(s,Titles[e]+": "+Texts[e]+(s.active==2&&Delta[e,1]>0?" Sera prevents 1 pressure.":""));}
    Check(s);}
  /// <summary>
  /// Spaces at multiples of 6 hold sections: space 6k offers section k first, and offers section
  /// k+6 once the hero has finished a lap. For example, at pos 12 it returns 2, or 8 if 2 is
  /// already found and lap≥1, and -1 otherwise.
  /// </summary>
  public static int Available(State s){var h=s.heroes[s.active];if(h.pos%6!=0)return -1;int sec=h.pos/6;if(!s.found.Contains(sec))return sec;if(h.lap>=1&&!s.found.Contains(sec+6))return sec+6;return -1;}
  /// <summary>
  /// Sections 0–5 cost 1 and 6–11 cost 2. Karesh (index 1) pays one less, never below 0.
  /// </summary>
  public static int Cost(State s,int id){return Math.Max(0,(id<6?1:2)-(s.active==1?1:0));}
  /// <summary>
  /// A recovered section goes into the active hero's bag, and the hero must still carry it through
  /// space 0 or use Courier to restore it.
  /// </summary>
  public static void Recover(State s){Need(s,"action");int id=Available(s);if(id<0)throw new Exception("No unlocked section here. Return after another circuit.");int c=Cost(s,id);if(s.supply<c)throw new Exception("Not enough supplies.");s.supply-=c;s.found.Add(id);s.heroes[s.active].bag.Add(id);Log(s,Names[s.active]+" recovers "+Sections[id]+". Return it to the church.");}
  /// <summary>
  /// The helped flag limits help to once per turn and is cleared by End. The target's boost stacks
  /// by 2 but is capped at 4.
  /// </summary>
  public static void Help(State s,int target){Need(s,"action");if(s.helped||target<0||target>3||target==s.active)throw new Exception("Choose another companion; one help per turn.");if(s.supply<1)throw new Exception("Need 1 supply.");s.supply--;s.heroes[target].boost=Math.Min(4,s.heroes[target].boost+2);s.helped=true;Log(s,Names[s.active]+" helps "+Names[target]+": +2 movement next turn.");}
  public static string AllyText(string a){switch(a){case "Guide":return "Add 2 movement after rolling.";case "Shelter":return "Reduce pressure by 3.";case "Cache":return "Gain 4 supplies.";case "Courier":return "Deliver every companion's carried sections.";default:return "Restore 3 hope.";}}
  /// <summary>
  /// Cards may be played in any live phase and leave the phase unchanged. Guide is limited to the
  /// move phase because it raises maxMove, which only Move reads.
  /// </summary>
  public static void Card(State s,int i){if(s.phase!="roll"&&s.phase!="move"&&s.phase!="action")throw new Exception("The expedition is over.");if(i<0||i>=s.hand.Count)throw new Exception("Choose an ally.");var a=s.hand[i];if(a=="Guide"&&s.phase!="move")throw new Exception("Use Guide after rolling, before moving.");s.hand.RemoveAt(i);s.lastTitle=a;s.lastText=AllyText(a);if(a=="Guide")s.maxMove+=2;if(a=="Shelter")s.pressure-=3;if(a=="Cache")s.supply+=4;if(a=="Witness")s.hope+=3;if(a=="Courier"){foreach(var h in s.heroes)Deliver(s,h);}Log(s,a+": "+AllyText(a));Check(s);}
  /// <summary>
  /// A round ends when play wraps back to hero 0. Pressure rises whenever the new round number is a
  /// multiple of 3, and after round 60 the game is lost. Check still runs afterwards, so it can
  /// override that loss with a win.
  /// </summary>
  public static void End(State s){Need(s,"action");s.active=(s.active+1)%4;s.turn++;s.helped=false;s.die=0;s.maxMove=0;s.phase="roll";if(s.active==0){s.round++;if(s.round%3==0){s.pressure++;Log(s,"Concordat attention grows: pressure +1.");}if(s.round>60){s.phase="lost";Log(s,"Time runs out. The crew preserves what it can.");}}Check(s);}
  /// <summary>
  /// Every found section must sit in exactly one place, either restored or in one hero's bag. The
  /// duplicate, count and membership checks together enforce this.
  /// </summary>
  public static void Validate(State s){if(s==null||s.v!=1||s.heroes==null||s.heroes.Count!=4||!new[]{"roll","move","action","won","lost"}.Contains(s.phase)||s.active<0||s.active>3)throw new Exception("Invalid save.");if(s.found==null||s.restored==null||s.hand==null||s.events==null||s.log==null||s.found.Any(i=>i<0||i>11)||s.found.Distinct().Count()!=s.found.Count||s.restored.Distinct().Count()!=s.restored.Count)throw new Exception("Invalid sections.");var all=new List<int>(s.restored);foreach(var h in s.heroes){if(h==null||h.pos<0||h.pos>35||h.lap<0||h.bag==null)throw new Exception("Invalid figure.");all.AddRange(h.bag);}if(all.Count!=s.found.Count||all.Distinct().Count()!=all.Count||all.Any(i=>!s.found.Contains(i)))throw new Exception("Section ownership mismatch.");if(s.hand.Count>6||s.hand.Any(a=>!Allies.Contains(a)))throw new Exception("Invalid allies.");}
}
public class Board : Control
{
    /// <summary>
    /// The area field is set by each OnPaint, and both Pos and click hit-testing depend on it, so
    /// they use the last painted layout.
    /// </summary>
    public State S; Image art, figs; public event Action<int> SpaceClicked; RectangleF area;
    public Board(){DoubleBuffered=true;art=Image.FromFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"assets","board.png"));figs=Image.FromFile(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"assets","figures.png"));BackColor=Color.FromArgb(8,15,29);Dock=DockStyle.Fill;}
    /// <summary>
    /// Six hexagon vertices, as percentages of area, with six spaces along each side.
    /// </summary>
    static float[,] corners={{12,10},{88,10},{93,48},{88,90},{12,90},{7,48}};
    /// <summary>
    /// Interpolates along side i/6. For example, i=9 gives side 1 at f=0.5: x = 88+(93−88)·0.5 =
    /// 90.5% and y = 10+(48−10)·0.5 = 29%.
    /// </summary>
    public PointF Pos(int i){int c=i/6;float f=(i%6)/6f;return new PointF(area.Left+area.Width*(corners[c,0]+(corners[(c+1)%6,0]-corners[c,0])*f)/100f,area.Top+area.Height*(corners[c,1]+(corners[(c+1)%6,1]-corners[c,1])*f)/100f);}
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e); if(S==null)return; var g=e.Graphics; g.SmoothingMode=System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        // Fits the largest centred 3:2 rectangle. For example, a 900×400 client gives
        // d=min(900,600)=600, h=400 and left=150.
        float d=Math.Min(ClientSize.Width,ClientSize.Height*1.5f),h=d/1.5f; area=new RectangleF((ClientSize.Width-d)/2,(ClientSize.Height-h)/2,d,h); g.DrawImage(art,area);
        using(Pen p=new Pen(Color.Goldenrod,1.5f)) using(Font f=new Font("Georgia",Math.Max(7,d/100))) using(var sf=new StringFormat{Alignment=StringAlignment.Center,LineAlignment=StringAlignment.Center}){var letters=new[]{"B","+","A","*","!","."};
        for(int i=0;i<36;i++){var p2=Pos(i);float r=d*.017f;var rr=new RectangleF(p2.X-r,p2.Y-r,2*r,2*r);g.FillEllipse(i%6==0?Brushes.DarkGoldenrod:Brushes.MidnightBlue,rr);g.DrawEllipse(p,rr);g.DrawString(letters[i%6],f,Brushes.White,rr,sf);}
        float[,] wp={{23,18},{75,18},{80,47},{76,74},{19,74},{16,47}};
        for(int i=0;i<Rules.Worlds.Length;i++){float x=area.Left+d*wp[i,0]/100,y=area.Top+h*wp[i,1]/100;using(var b=new SolidBrush(Color.FromArgb(180,8,21,35)))g.FillRectangle(b,x-20,y-3,100,20);g.DrawString(Rules.Worlds[i].ToUpper(),f,Brushes.Wheat,x,y);}
        // The sections form a 4-column by 3-row grid. The fill colour shows restored,
        // found-but-carried or unfound.
        for(int i=0;i<Rules.Sections.Length;i++){var r=new RectangleF(area.Left+d*(.35f+i%4*.075f),area.Top+h*(.33f+i/4*.0933f),d*.072f,h*.087f);g.FillRectangle(S.restored.Contains(i)?Brushes.Wheat:S.found.Contains(i)?Brushes.DarkGoldenrod:Brushes.Black,r);g.DrawRectangle(p,r.X,r.Y,r.Width,r.Height);g.DrawString(Rules.Sections[i],f,S.restored.Contains(i)?Brushes.Black:Brushes.Wheat,r,sf);}
        // Figures sharing a space are offset by how many earlier heroes stand there. The sprite
        // sheet is cut into four equal columns, one per hero index.
        for(int i=0;i<S.heroes.Count;i++){var hero=S.heroes[i];var pt=Pos(hero.pos);int k=S.heroes.Take(i).Count(x=>x.pos==hero.pos);pt.X+=k*d*.017f;pt.Y-=k*h*.017f;float s=d*.055f,fh=s*1.5f;g.DrawImage(figs,new RectangleF(pt.X-s/2,pt.Y-fh*.88f,s,fh),new RectangleF(i*figs.Width/4f,0,figs.Width/4f,figs.Height),GraphicsUnit.Pixel);if(i==S.active)g.DrawEllipse(Pens.White,pt.X-s/3,pt.Y,s*.66f,5);}
        }
    }
    /// <summary>
    /// Converts a clicked space into a forward distance modulo 36. For example, a hero at 34
    /// clicking space 2 gives (2−34+36)%36 = 4. The hero's own space gives 0 and is ignored, and
    /// the hit box is ±2.5% of the area width.
    /// </summary>
    protected override void OnMouseClick(MouseEventArgs e){base.OnMouseClick(e);if(S==null||S.phase!="move")return;for(int i=0;i<36;i++){var p=Pos(i);if(Math.Abs(e.X-p.X)<area.Width*.025&&Math.Abs(e.Y-p.Y)<area.Width*.025){int dist=((i-S.heroes[S.active].pos)+36)%36;if(dist>0&&dist<=S.maxMove)SpaceClicked?.Invoke(dist);return;}}}
    /// <summary>
    /// The two images loaded in the constructor are released only on an explicit dispose.
    /// </summary>
    protected override void Dispose(bool d){if(d){art.Dispose();figs.Dispose();}base.Dispose(d);}
}
