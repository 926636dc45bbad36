/*
 * Interprets a block program held in an iscratch._iS value and advances every ready block once per
 * fixed physics step. run() clears the per-block caches and sets a flag, so the next FixedUpdate
 * calls is_warmup. is_warmup resets the variables, caches numeric and option values for each input
 * slot, and links the next pointers of loop and branch bodies. is_cycle then executes each block
 * whose stat is 2 and hands control to at most one follower. Inputs are evaluated recursively by
 * computevalue, computestrvalue and computebvalue, and block ids not handled here are passed to
 * the extern events.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
using System.Globalization;




/// <summary>
/// Block stat codes used throughout: 0 is idle, 1 means activated during the current pass, and 2
/// means ready to execute. A block at 2 runs its case in is_cycle and normally returns to 0 after
/// naming at most one follower to activate.
/// </summary>
public class interpretor : MonoBehaviour
{

    /// <summary>
    /// The program being run: the block list _iSis, the variable list _iVis, and the run, pause,
    /// step and timing fields that this class reads and writes.
    /// </summary>
    public iscratch._iS myiS;
	private CultureInfo customCulture;
	/// <summary>
	/// Nonzero means the next FixedUpdate must call is_warmup first. is_cycle receives it by ref
	/// and clears it, and it also tells is_cycle to skip the cycle-time measurement on that pass.
	/// </summary>
	private int first;

    public Text debugtxt;
    /// <summary>
    /// Key states from the previous cycle, copied from keystats.keystat at the end of is_cycle.
    /// KEYR and KEYW compare against it to detect press and release edges; its size matches the
    /// 41-key copy loop.
    /// </summary>
    private int[] lastkeystat = new int[41];


    /// <summary>
    /// Creates empty block and variable lists only when they are missing, so an already loaded
    /// program is kept.
    /// </summary>
    public void is_initprog () {
        if (myiS._iSis==null)
        myiS._iSis = new List<iscratch._iSi> ();
        if (myiS._iVis ==null)
            myiS._iVis=new List<iscratch._iVi>();
    }

    /// <summary>
    /// Replaces the four per-slot caches of each block with empty lists. is_warmup appends one
    /// entry per value slot to each list, so this must run first to keep slot k at index k instead
    /// of after old entries. Always returns 0.
    /// </summary>
    int is_clean (ref iscratch._iS piS) {
        for (int i = 0, j = piS._iSis.Count; i < j; i++) {
            iscratch._iSi iSi = piS._iSis[i];
            iSi.pcvalues = new List<double>();
            iSi.pccvalues = new List<int>();
            iSi.isnum = new List<int>();
            iSi.varindex = new List<int>();
            piS._iSis[i]= iSi;
        }
        return 0;
    }


    /// <summary>
    /// Handler for the debug text of block ids that is_getdebuginfo does not handle; it receives
    /// the block index and writes the text into result.
    /// </summary>
    public delegate void is_externdebuginfos (uint id, ref List<iscratch._iSi> piS, uint pos, ref string result);
    public event is_externdebuginfos externdebuginfosevent;

    /// <summary>
    /// Builds the debug text for block pos. An XVARS block shows its counter, a running TIMER shows
    /// elapsed seconds (1.5 gives "1.50 s"), and a VAR block shows the assigned variable's number
    /// or string. Other ids go to externdebuginfosevent, and the result stays empty when no handler
    /// is attached.
    /// </summary>
    public string is_getdebuginfo (ref List<iscratch._iSi> iSis, ref List<iscratch._iVi> iVis, int pos) {
        string result="";
        switch (iSis[pos].id) {
            case iscratch.XVARS:
                result=iSis[pos].extradata.ToString();
                break;
            case iscratch.TIMER:
                // An idle timer (stat 0) shows nothing.
                if (iSis[pos].stat!=0) {
                    result=iSis[pos].curtime.ToString ("###0.00")+" s";
                }
                break;
            case iscratch.VAR:
                // varindex[1] is the variable matched by name in is_warmup, or -1 when no variable
                // has that name.
                if (iSis[pos].varindex[1]!=-1) {
                    if (iVis[iSis[pos].varindex[1]].isnum!=0) {
                        iscratch._iVi aiVi = iVis[iSis[pos].varindex[1]];
                        result=aiVi.value.ToString ();
                    }
                    else {
                        result=iVis[iSis[pos].varindex[1]].svalue;
                    }
                }
                break;
            default:
                if (externdebuginfosevent!=null) {
                    externdebuginfosevent(iSis[pos].id,ref iSis,(uint)pos,ref result);
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// Evaluates input slot posvalue of block pos as text. valuesblock holds the index of a
    /// reporter block plugged into the slot, or -1 when the slot holds literal text from values.
    /// </summary>
    public string computestrvalue (ref iscratch._iS piS, uint pos, uint posvalue) {
        int valueblock = piS._iSis[(int)pos].valuesblock[(int)posvalue];
        if (valueblock==-1) {
             return piS._iSis[(int)pos].values[(int)posvalue];
        }

        string res = "";

        // Ids above VAR denote variable reporters, and the variable index is id minus VAR minus 1,
        // so id VAR+3 reads _iVis[2]. A numeric variable is returned as its number in text form.
        if (piS._iSis[valueblock].id>iscratch.VAR) {
            if (piS._iVis[(int)piS._iSis[valueblock].id-(int)iscratch.VAR-1].isnum!=0) {
                iscratch._iVi piVi= piS._iVis[(int)piS._iSis[valueblock].id-(int)iscratch.VAR-1];
                
                return piVi.value.ToString ();
            }
            return piS._iVis[(int)piS._iSis[valueblock].id-(int)iscratch.VAR-1].svalue;
        }

        // Only PLUS is handled as text, joining slots 0 and 2 ("ab" and "c" give "abc"). Any other
        // reporter yields an empty string, which PRINT takes as the cue to evaluate the slot
        // numerically.
        switch (piS._iSis[valueblock].id) {
            case iscratch.PLUS:
                res=computestrvalue (ref piS,(uint)valueblock,0)+computestrvalue (ref piS,(uint)valueblock,2);
                break;
        }

        

        return res;
    }

    /// <summary>
    /// Evaluates input slot posvalue of block pos as a number, recursing through plugged reporter
    /// blocks. A literal slot returns the value cached in pcvalues by is_warmup, which is 0 for
    /// non-numeric text.
    /// </summary>
    public double computevalue (ref iscratch._iS piS, uint pos, uint posvalue) {
        int valueblock = piS._iSis[(int)pos].valuesblock[(int)posvalue];
        if (valueblock==-1) {
             return piS._iSis[(int)pos].pcvalues[(int)posvalue];
        }
        double res = 0;
        // Variable reporter, using the same id-to-index mapping as computestrvalue. The numeric
        // field is returned even while the variable holds a string.
        if (piS._iSis[valueblock].id>iscratch.VAR) {
            return piS._iVis[(int)piS._iSis[valueblock].id-(int)iscratch.VAR-1].value;
        }
        
        switch (piS._iSis[valueblock].id) {
            case iscratch.GENRANDOMINT:
                // Slots 1 and 3 are the bounds. The int cast truncates the float from Random.Range
                // toward zero, so bounds 1 and 6 give mostly 1 to 5, and 6 only when the float is
                // exactly 6.
                res=(int)Random.Range ( (float)computevalue (ref piS,(uint)valueblock,1), (float)computevalue (ref piS,(uint)valueblock,3));
                break;
            case iscratch.PLUS:
                res=computevalue (ref piS,(uint)valueblock,0)+computevalue (ref piS,(uint)valueblock,2);
                break;
            case iscratch.MINUS:
                res=computevalue (ref piS,(uint)valueblock,0)-computevalue (ref piS,(uint)valueblock,2);
                break;
            case iscratch.MUL:
                res=computevalue (ref piS,(uint)valueblock,0)*computevalue (ref piS,(uint)valueblock,2);
                break;
            // The divisor in slot 2 is evaluated first, and a zero divisor gives 0 instead of
            // infinity. The dividend in slot 0 is evaluated only when needed, so 7 / 0 returns 0
            // and 7 / 2 returns 3.5.
            case iscratch.DIV:
                double d = computevalue (ref piS,(uint)valueblock,2);
                if (d==0) { res=0;}
              else          
                res=computevalue (ref piS,(uint)valueblock,0)/d;
                break;
            default:
                // Unknown reporter ids are left to externvalueevent, which receives the reporter
                // index and the slot index and writes the number into res. Without a handler the
                // result is 0.
                if (externvalueevent!=null) {
                    externvalueevent(piS._iSis[valueblock].id,ref piS,ref res,(uint)valueblock,posvalue);
                }
                break;
        }
        return res;
    }

    /// <summary>
    /// Handler for numeric reporters that computevalue does not handle.
    /// </summary>
    public delegate void is_externvalue (uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos);
    public event is_externvalue externvalueevent;


    /// <summary>
    /// Handler for boolean reporters that computebvalue does not handle; it sets v to the outcome
    /// of the condition.
    /// </summary>
    public delegate void is_externbvalue (uint id, ref iscratch._iS piS, ref bool v, uint pos, uint valuepos);
    public event is_externbvalue externbvalueevent;
    
    /// <summary>
    /// Evaluates a condition slot as 1 for true and 0 for false, recursing into comparison and
    /// logic blocks. Comparisons and AND/OR read slots 0 and 2, while NOT reads slot 1.
    /// </summary>
    private int computebvalue (ref iscratch._iS piS, uint pos, uint posvalue) {
        int valueblock = piS._iSis[(int)pos].valuesblock[(int)posvalue];
        // An empty condition slot counts as false, so WAIT never finishes and IF goes on to next
        // without entering its body.
        if (valueblock==-1) {
             return 0;
        }
        int res=0;
        
        switch (piS._iSis[valueblock].id) {
            case iscratch.BOOLLT:
                if (computevalue (ref piS,(uint)valueblock,0)<computevalue (ref piS,(uint)valueblock,2)) {res=1;} else res=0;
                break;
            case iscratch.BOOLEQ:
                if (computevalue (ref piS,(uint)valueblock,0)==computevalue (ref piS,(uint)valueblock,2)) {res=1;} else res=0;
                break;
            case iscratch.BOOLGT:
                if (computevalue (ref piS,(uint)valueblock,0)>computevalue (ref piS,(uint)valueblock,2)) {res=1;} else res=0;
                break;
            case iscratch.BOOLAND:
                // && short-circuits, so the right operand is skipped when the left one is already
                // false; the same holds for the OR test below when the left one is true. This only
                // matters for extern handlers with side effects.
                if ((computebvalue (ref piS,(uint)valueblock,0)!=0) && (computebvalue (ref piS,(uint)valueblock,2)!=0)) {
                    res=1;
                }
                else {
                    res=0;
                }
                break;
            case iscratch.BOOLOR:
                if ((computebvalue (ref piS,(uint)valueblock,0)==0) && (computebvalue (ref piS,(uint)valueblock,2)==0)) {
                    res=0;
                }
                else {
                    res=1;
                }
                break;
            case iscratch.BOOLNOT:
                if (computebvalue (ref piS,(uint)valueblock,1)!=0) {res=0;} else  res=1;
                break;
            default:
                // Without a handler the result stays 0 (false).
                if (externbvalueevent!=null) { bool a=false;
                    externbvalueevent(piS._iSis[valueblock].id,ref piS,ref a,(uint)valueblock,posvalue);
                    if (a)
                        res=1;
                    else res=0;
                }
                break;
        }
        return res;
    }

    /// <summary>
    /// Handler for ready blocks whose id is_cycle does not handle. It may set tobeactivated to a
    /// follower index and receives next and the block index as count. is_cycle leaves that block's
    /// stat at 2, so it runs again every cycle unless the handler changes it.
    /// </summary>
    public delegate void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count);
    public event is_externcycle externcycleevent;


    /// <summary>
    /// Handler called when a block other than TIMER or VAR is activated, so it can initialise that
    /// block; it also gets the activating block's next and index.
    /// </summary>
    public delegate void is_externcycleonactivation(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count);
    public event is_externcycleonactivation externcycleeventonactivation;

    /// <summary>
    /// Writes newstat only when it differs, so the outcome equals a plain assignment.
    /// </summary>
    public void setstat (ref int stat, int newstat) {
        if (stat!=newstat) {
            stat =newstat;
        }
    }

    /// <summary>
    /// Runs one cycle over all blocks in index order. Each block's stat is read once at the start
    /// of its turn, so a key block switched to 2 here waits for the next cycle. A follower
    /// activated by an earlier block is promoted to 2 at once and runs later in the same pass if
    /// its index is higher. At the end the method records the cycle time and the key snapshot.
    /// </summary>
    private void is_cycle (ref iscratch._iS piS,ref int first,ref int lastpfc) {
        talsaromain.scratchcycles++;
        int i;
        int j=piS._iSis.Count;
        // A single TickCount sample in milliseconds is shared by every timer in this cycle, so
        // start and elapsed times agree within a pass.
        int tc=System.Environment.TickCount;
        for (i=0;i<j;i++) {
            int next=piS._iSis[i].next;
            int stat=piS._iSis[i].stat;
            // Idle key blocks watch for edges. pccvalues[1] is the index of the chosen key option
            // found in is_warmup, and -1 when no option matched, which disables the block.
            if (stat==0) {
                int ck;

                switch (piS._iSis[i].id) {
                    case iscratch.KEYR:
                    ck=piS._iSis[i].pccvalues[1];
                    // KEYR fires when the key is down now and was up in the previous cycle, so
                    // once per press.
                    if (ck>=0) if (keystats.keystat[ck]!=0) {
                        if (lastkeystat[ck]==0) {
                            iscratch._iSi aik=piS._iSis[i];setstat (ref aik.stat,2);piS._iSis[i]=aik;
                        }
                    }
                        break;
                    case iscratch.KEYW: 
                    ck=piS._iSis[i].pccvalues[1];
                    // KEYW fires on the release edge: the key is up now and was down in the
                    // previous cycle.
                    if (ck>=0) if (keystats.keystat[ck]==0) {
                        if (lastkeystat[ck]!=0) {
                            iscratch._iSi aik2=piS._iSis[i];setstat (ref aik2.stat,2);piS._iSis[i]=aik2;
                        }
                    }
                        break;
                }
            }

            // A ready block runs its action, usually returns to idle, and chooses at most one
            // block to activate in tobeactivated.
            if (stat==2) {
                int tobeactivated = -1;
                switch (piS._iSis[i].id) {
                    case iscratch.VAR:
                        if (next!=-1) tobeactivated=next;
                        // A VAR block's assignment happens when it is activated further down, so
                        // here it only passes control on.
                        iscratch._iSi aiv=piS._iSis[i];setstat (ref aiv.stat,0);piS._iSis[i]=aiv;
                        break;
                    case iscratch.CONSOLEON:
                        msystem msconsole = this.gameObject.GetComponent<msystem>();
                        if (msconsole!=null) msconsole.openminiconsole ();
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aicon=piS._iSis[i];setstat (ref aicon.stat,0);piS._iSis[i]=aicon;
                        break;
                    case iscratch.CONSOLEOFF: 
                        msystem msconsole2 = this.gameObject.GetComponent<msystem>();
                        if (msconsole2!=null) msconsole2.closeminisconsole ();
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aicoff=piS._iSis[i];setstat (ref aicoff.stat,0);piS._iSis[i]=aicoff;
                        break;
                    case iscratch.PRINT: 
                        msystem msconsole3 = this.gameObject.GetComponent<msystem>();
                        if (msconsole3!=null) { 
                            // Slot 1 is evaluated as text first. A value wrapped in double quotes
                            // is printed without them, so a value written as "hi" with its quotes
                            // prints hi.
                            string text=computestrvalue (ref piS,(uint)i,1);

                            if (text!=null && text.Length>0) {
                                if (text[0]=='\"' && text[text.Length-1]=='\"') {
                                    text=text.Substring (1,text.Length-2);
                                }

                                msconsole3.printminiconsole (text);
                            }
                            else {
                                // Empty text, as produced by numeric reporters other than
                                // variables and PLUS, is printed as the number from computevalue
                                // instead.
                                double d= computevalue (ref piS,(uint)i,1);
                                msconsole3.printminiconsole (d.ToString());
                            }
                        }
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aipr=piS._iSis[i];setstat (ref aipr.stat,0);piS._iSis[i]=aipr;
                        break;
                    case iscratch.COMMENT: 
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aicm=piS._iSis[i];setstat (ref aicm.stat,0);piS._iSis[i]=aicm;
                        // The text in slot 1 goes to iseditor.cout with the same quote stripping
                        // as PRINT.
                        string st=computestrvalue (ref piS,(uint)i,1);
                        if (st!=null) {
                            if (st.Length>0) {
                                if (st[0]=='\"' && st[st.Length-1]=='\"') {
                                    st=st.Substring (1,st.Length-2);
                                }

                                iseditor.cout (st);
                            }
                        }
                        break;
                    case iscratch.BEHAVIOR: 
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aibh=piS._iSis[i];setstat (ref aibh.stat,0);piS._iSis[i]=aibh;
                        break;         
                    case iscratch.KEYR: 
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aikr=piS._iSis[i];setstat (ref aikr.stat,0);piS._iSis[i]=aikr;
                        break;     
                    case iscratch.KEYW: 
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi aikw=piS._iSis[i];setstat (ref aikw.stat,0);piS._iSis[i]=aikw;
                        break;
                    case iscratch.WAIT:
                        // WAIT stays at stat 2 and tests slot 1 again every cycle until it is
                        // true, then passes control to next.
                        if (computebvalue( ref piS,(uint)i, 1)!=0) { // warunek ok
                            if (next!=-1) tobeactivated=next;
                            iscratch._iSi aiwt=piS._iSis[i];setstat (ref aiwt.stat,0);piS._iSis[i]=aiwt;
                        }
                            break;
                    case iscratch.TIMER: //sec
                        // time holds the start in seconds, set when the timer is activated, and
                        // slot 1 is the duration in seconds. Started at tick 5000 (5.0 s) with
                        // duration 2, the timer sees 2.5 s elapsed at tick 7500, clears curtime
                        // and activates next. Until then it stays at 2 and updates curtime for the
                        // debug display.
                        double starttime=piS._iSis[i].time;
                        double now=tc/1000.0;
                        double duration=computevalue (ref piS,(uint)i,1);
                        double elapsed=now-starttime;
                        iscratch._iSi aic=piS._iSis[i];
                        aic.curtime=elapsed;
                        if (elapsed>duration) {
                            aic.curtime=0;
                            if (next!=-1) tobeactivated=next;
                            setstat (ref aic.stat,0);
                        } 
                        piS._iSis[i]= aic;

                        break;
                    case iscratch.IF: 
                        // A true condition enters the body at after2, whose last block is_warmup
                        // linked to this block's next. A false condition skips straight to next.
                        if (computebvalue( ref piS,(uint)i, 1)!=0) { // warunek ok
                            int after2=piS._iSis[i].after2;
                            if (after2!=-1) tobeactivated=after2;
                        }
                        else
                        { // warunek false
                        if (next!=-1) tobeactivated=next;
                        }
                        iscratch._iSi aiif=piS._iSis[i];setstat (ref aiif.stat,0);piS._iSis[i]=aiif;
                            break;
                    
                    case iscratch.WHILE: 
                        // A true condition goes to after2 and a false one to after3.
                        if (computebvalue( ref piS,(uint)i, 1)!=0) { // warunek ok
                            int after2=piS._iSis[i].after2;
                            if (after2!=-1) tobeactivated=after2;
                        }
                        else
                        { // warunek false
                        int after3=piS._iSis[i].after3;
                        if (after3!=-1) tobeactivated=after3;
                        }
                        iscratch._iSi aiwh=piS._iSis[i];setstat (ref aiwh.stat,0);piS._iSis[i]=aiwh;
                        break;
                       

                    case iscratch.REPEAT:
                        if (next!=-1) tobeactivated=next;
                        iscratch._iSi airp=piS._iSis[i];setstat (ref airp.stat,0);piS._iSis[i]=airp;
                        break;           
                    // The block with this id loops while the condition is false. False enters the
                    // body at after2, and true leaves through next.
                    case 117440518: // repeat until
                        if (computebvalue( ref piS,(uint)i, 1)==0) { // warunek false
                            int after2=piS._iSis[i].after2;
                            if (after2!=-1) tobeactivated=after2;
                        }
                        else
                        { // warunek ok
                            int nextblock=piS._iSis[i].next;
                            if (nextblock!=-1) tobeactivated=nextblock;
                        }
                        iscratch._iSi aiun=piS._iSis[i];setstat (ref aiun.stat,0);piS._iSis[i]=aiun;
                        break;
                    case iscratch.XVARS:

                    iscratch._iSi aic2=piS._iSis[i];
                        // extradata counts passes through the body, and slot 1 is the count cut to
                        // an int. With a count of 3 the checks see 0, 1 and 2 and enter the body
                        // three times. The fourth check sees 3, resets the counter to 0 for the
                        // next run and leaves through next.
                        if (piS._iSis[i].extradata<(int)computevalue (ref piS,(uint)i, 1)) { // warunek ok
                            aic2.extradata++;

                            int after2=piS._iSis[i].after2;
                            if (after2!=-1) tobeactivated=after2;
                        }
                        else
                        { // warunek false
                            aic2.extradata=0;
                            int nextblock=piS._iSis[i].next;
                            if (nextblock!=-1) tobeactivated=nextblock;
                        }
                        setstat (ref aic2.stat,0);
                        piS._iSis[i]=aic2;
                        break;       
                    default:
                        if (externcycleevent!=null) {
                            externcycleevent(piS._iSis[i].id,ref piS,ref tobeactivated,next,i);
                        }
                        break;
                }
                // The chosen follower is set to 1, so the promotion loop below makes it ready, and
                // some ids are set up right away.
                if (tobeactivated!=-1) {
                    iscratch._iSi aic3=piS._iSis[tobeactivated];
                    setstat (ref aic3.stat,1);
                    piS._iSis[tobeactivated]= aic3;
                    
                    switch (piS._iSis[tobeactivated].id) {
                        // Starting a timer stamps its start time, in seconds, from this cycle's
                        // tick count.
                        case iscratch.TIMER: 
                            aic3.curtime=0;
                            aic3.time=tc/1000.0; // start timer
                            piS._iSis[tobeactivated]= aic3;
                            break;
                        // A variable is assigned when its block is activated. The target is
                        // varindex[1] and the value comes from slot 3. isnum[3], cached in warmup
                        // from the slot's literal text, chooses a numeric or string assignment and
                        // sets the variable's type.
                        case iscratch.VAR:
                            int vIndex=piS._iSis[tobeactivated].varindex[1];
                            if (vIndex!=-1) {
                                if (piS._iSis[tobeactivated].isnum[3]!=0) {
                                    iscratch._iVi aiVi = piS._iVis[vIndex];
                                    aiVi.value=computevalue (ref piS,(uint)tobeactivated,3);
                                    aiVi.isnum=1;
                                    piS._iVis[vIndex]=aiVi;
                                }
                                else {
                                    iscratch._iVi aiVi = piS._iVis[vIndex];
                                    aiVi.svalue=computestrvalue (ref piS,(uint)tobeactivated,3);
                                    aiVi.isnum=0;
                                    piS._iVis[vIndex]=aiVi;
                                }
                            }
                            break;
                        default:
                            if (externcycleeventonactivation!=null) {
                                externcycleeventonactivation(piS._iSis[tobeactivated].id,ref piS,
                                ref tobeactivated,next,i);
                            }
                            break;
                    }
                }

                // Promotes every activated block to ready. Because this runs after each executed
                // block, a follower with a higher index runs later in this pass, and one with a
                // lower index waits for the next cycle.
                for (int k=0;k<j;k++) {
                    if (piS._iSis[k].stat==1) {
                        // make it ready
                        iscratch._iSi aic4=piS._iSis[k];
                        setstat (ref aic4.stat, 2);
                        piS._iSis[k]= aic4;
                    }
                }
            }
        }
        // Clears the single-step request, so a paused program advances one cycle per step.
        piS.step=0;
        // Cycle time is the gap in seconds between this tick and the previous cycle's tick. It is
        // skipped on the first cycle after warmup, and first is cleared through the ref so warmup
        // is not repeated.
        if (first==0) {
            double pfct=tc-lastpfc;pfct/=1000;
            piS.cycletime=pfct;
        }
        else first=0;
        lastpfc=tc;
        piS.cycles++;
        // Snapshot used for edge detection in the next cycle.
        for (int k=0;k<41;k++) lastkeystat[k]=keystats.keystat[k];
        
    }
    
    private int isnum (string s) {
        for (int i=0;i<s.Length;i++) {
            if ("0123456789.-".IndexOf (s[i])<0) return 0;
        }
        return 1;
    }
    
    /// <summary>
    /// Splits str at sep and drops empty pieces, so "a;;b" gives ["a","b"] and positions count only
    /// the non-empty pieces.
    /// </summary>
    private List<string> parse (string str, char sep ) {
        List<string> a = new List<string>();
        string b="";
        for (int i=0;i<=str.Length;i++) {
            if ((i==str.Length) || (str[i]==sep)) {
                if (b.Length>0) a.Add (b);
                b="";
            }
            else {
                b+=str[i];
            }
        }
        return a;
    }

    /// <summary>
    /// Parses a number that may use ',' as the decimal mark: the first comma becomes '.', so "3,5"
    /// gives 3.5. TryParse then uses the custom culture, and text that fails to parse gives 0.
    /// </summary>
    private double todouble(string s) {
        double n=0;
		int comapos=s.IndexOf(',');
		if (comapos>=0) {
			string tmps="";
			if (comapos>0) {
				tmps=s.Substring(0, comapos);
			}
			tmps+=".";
			if (comapos<s.Length-1) {
				tmps+=s.Substring(comapos+1);
			}
			s=tmps;
		}
	   double.TryParse(s,  NumberStyles.AllowLeadingSign | NumberStyles.Integer | NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowExponent, customCulture,out n);
	   return n;
	}

    /// <summary>
    /// Prepares a freshly cleaned program for its first cycle, where order matters. It fills the
    /// slot caches, resets next to after, makes starters ready, closes loop bodies back to their
    /// loop, and joins branch bodies to the block after the branch. Always returns 0.
    /// </summary>
    int is_warmup (ref iscratch._iS piS) {
        // zmienne -> reset
        piS.cycletime=0;
        piS.cycles=0;


        // Every variable starts as numeric 0 with empty text.
        for (int i=0,j=piS._iVis.Count;i<j;i++) {
            iscratch._iVi piVi=piS._iVis[i];
            piVi.value=0;
            piVi.isnum=1;
            piVi.svalue="";
            piS._iVis[i]=piVi;
        }

        // For each literal slot one entry is appended to varindex, isnum, pcvalues and pccvalues.
        // These lists stay index-aligned with values only because is_clean emptied them first.
        for (int i=0,j=piS._iSis.Count;i<j;i++) {
            for (int k=0,l=piS._iSis[i].values.Count;k<l;k++) {
                piS._iSis[i].varindex.Add (-1);
                // For a VAR block, slot 1 holds the variable name. The first variable matching it
                // case-insensitively is stored in varindex for every slot, and is_cycle reads
                // varindex[1].
                if ((piS._iSis[i].id==iscratch.VAR) && (piS._iSis[i].values.Count>1)) {
                    string varname=piS._iSis[i].values[1];

                    for (int m=0,n=piS._iVis.Count;m<n;m++) {
                        if (String.Compare (varname,piS._iVis[m].name, StringComparison.OrdinalIgnoreCase)==0) {
                            piS._iSis[i].varindex[k]=m;
                            break;
                        }
                    }
                }
                
                // is number
                if (isnum (piS._iSis[i].values[k])!=0) {
                    piS._iSis[i].isnum.Add (1);
                    piS._iSis[i].pcvalues.Add (todouble (piS._iSis[i].values[k]));
                }
                else {
                    piS._iSis[i].isnum.Add ( 0);
                    piS._iSis[i].pcvalues.Add (0);
                }
                // -1 marks that no option is chosen; the options pass below may replace it.
                piS._iSis[i].pccvalues.Add (-1);
            }
            
            // check values['',''] options
            List<iscratch._iSu> subnames = new List<iscratch._iSu>();
            // Splits the block's name template into sub-parts; a part with an options string gives
            // its slot a list of allowed words.
            iscratch.iS_parseblockname (piS._iSis[i].name,ref subnames);
            // Slot k's literal text is matched case-insensitively against the option list, and its
            // position is stored in pccvalues[k]. If several options match, the last one wins.
            // KEYR and KEYW read this value as the key index.
            for (int sn=subnames.Count,k=0;k<sn;k++) {
                if (subnames[k].options.Length>0) { // ,'a','b','s'
                    List<string> r = parse(subnames[k].options,';');
                    for (int l=r.Count,m=0;m<l;m++) {
                        if (String.Compare (r[m],piS._iSis[i].values[k],StringComparison.OrdinalIgnoreCase)==0) {
                            piS._iSis[i].pccvalues[k]=m;
                        }
                    }
                }
            }
        }
        
        // Resets the debug text and stat of every block; the next loop then sets next to the
        // sequential successor after.
        for (int i=0,j=piS._iSis.Count;i<j;i++) {
            iscratch._iSi aic=piS._iSis[i];
            aic.lastdebuginfos="";
            aic.next=-1;
            setstat (ref aic.stat,0);
            piS._iSis[i]=aic;
        }
        
        for (int i=0,j=piS._iSis.Count;i<j;i++) {
            iscratch._iSi aic=piS._iSis[i];
            aic.next=aic.after;
            piS._iSis[i]=aic;
        }

        // Starter blocks with the BEHAVIOR id begin ready, which makes them the program's entry
        // points.
        for (int i=0,j=piS._iSis.Count;i<j;i++) {
            int type=piS._iSis[i].type;

            if (type==iscratch.bt.starter) { // events
                switch (piS._iSis[i].id) {
                    case iscratch.BEHAVIOR:
                    iscratch._iSi aicb=piS._iSis[i];
                    setstat (ref aicb.stat,2);
                    piS._iSis[i]=aicb;

                        break;
                }

            }
        }


        // Closes loop bodies by following the body chain through after to its last block and
        // pointing that block's next back at the loop block. A forever block also jumps straight
        // into its body, and an empty one points to itself. A loop-type block keeps next as its
        // successor and gets its counter reset.
        for (int i=0,j=piS._iSis.Count;i<j;i++) {
            int type=piS._iSis[i].type;
            
            if (type==iscratch.bt.forever) {
                        iscratch._iSi ais=piS._iSis[i];
                        int after2=ais.after2;
                        if (after2==-1) {
                            ais.next=i;
                        }
                        else { 
                            ais.next=after2;
                            int lastind;
                            // Walks the after chain from the body's first block to its last.
                            do { lastind=after2; after2=piS._iSis[after2].after;} while (after2!=-1);
                            iscratch._iSi aic2=piS._iSis[lastind];
                            aic2.next=i;
                            piS._iSis[lastind]= aic2;
                            piS._iSis[i]=ais;
                        }
            }
            if (type==iscratch.bt.loop) {
                        iscratch._iSi ais=piS._iSis[i];
                        int after2=ais.after2;
                        if (after2==-1) {
                            ais.next=i;
                        }
else { 
    int lastind;
    do { lastind=after2; after2=piS._iSis[after2].after;} while (after2!=-1);
    iscratch._iSi aic=piS._iSis[lastind];
    aic.next=i;
    piS._iSis[lastind]= aic;
}
                        
ais.extradata=0;
 piS._iSis[i]=ais;

            }
        }
        

        // Joins the end of each If and ifelse body to the block that follows the branch. A branch
        // that is the last block of another body only gets its next once the outer body is joined.
        // Passes therefore repeat until one sees no branch with next still -1, or 100 passes have
        // run.
        int ck=0,llim=0;

    do {
        ck=0;
        for (int i=0,j=piS._iSis.Count;i<j;i++) {

            
            int type=piS._iSis[i].type;

            // Only types at or above bt.If are considered here.
            if (type<iscratch.bt.If) continue;

            switch (type) {
                case iscratch.bt.If:
                if (piS._iSis[i].after2!=-1) {
                    int tid=piS._iSis[i].after2;
                    int lastid;

                    do { lastid=tid; tid=piS._iSis[tid].after;} while (tid!=-1);
                    iscratch._iSi aic = piS._iSis[lastid];
                    if (piS._iSis[i].next==-1) {
                        ck++;
                    }
                    aic.next=piS._iSis[i].next;
                    piS._iSis[lastid]= aic;
                }
                break;
                case iscratch.bt.ifelse:
                if (piS._iSis[i].after2!=-1) {
                    int tid=piS._iSis[i].after2;
                    int lastid;
                    do { lastid=tid; tid=piS._iSis[tid].after;} while (tid!=-1);
                    iscratch._iSi aic = piS._iSis[lastid];
                    if (piS._iSis[i].next==-1) {
                        ck++;
                    }
                    aic.next=piS._iSis[i].next;
                    piS._iSis[lastid]= aic;
                }
                
                if (piS._iSis[i].after3!=-1) {
                    int tid=piS._iSis[i].after3;
                    int lastid;
                    do { lastid=tid; tid=piS._iSis[tid].after;} while (tid!=-1);
                    iscratch._iSi aic = piS._iSis[lastid];
                    if (piS._iSis[i].next==-1) {
                        ck++;
                    }
                    aic.next=piS._iSis[i].next;
                    piS._iSis[lastid]= aic;
                }
                break;
            }
        }
        // A pass with no unresolved branch ends the loop early.
        if (ck<=0) {llim=100;break;}
        llim++;
        } while (llim<100);


        // Points every forever block at its body start; an empty forever gets -1 here, replacing
        // the self-link set above.
        for (int i=0,j=piS._iSis.Count;i<j;i++) {
            int type=piS._iSis[i].type;
            
            if (type==iscratch.bt.forever) {
               iscratch._iSi sais=piS._iSis[i];sais.next=piS._iSis[i].after2;piS._iSis[i]=sais;
            }

        }
        return 0;
    }

    /// <summary>
    /// Sets up the parsing culture, makes sure the program lists exist and requests warmup for the
    /// first run.
    /// </summary>
    private void Start () {

        customCulture = (CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
		customCulture.NumberFormat.NumberDecimalSeparator = ".";

        is_initprog();
		first=1;
    }

    // Update is called once per frame
    void Update () {
    }

    /// <summary>
    /// Advances the program once per fixed step while it runs, unless it is paused with no pending
    /// single-step request.
    /// </summary>
    void FixedUpdate () {
        if (myiS.runing!=0)
        { 
            if ((myiS.pause==0)||(myiS.step!=0)){
                    if (first!=0) {
                            is_warmup(ref myiS);
                    }
                    is_cycle(ref myiS, ref first, ref lastpfc);
                    myiS.step=0;
            }
        }

    }

    /// <summary>
    /// True only with a non-empty program and runing exactly 1.
    /// </summary>
    public bool isrunning () {
        if (!hasprogram ()) return false;
        if (myiS.runing==1) return true;
        return false;
    }

    public bool hasprogram () {
        if (myiS._iSis==null) return false;
        if (myiS._iSis.Count==0) return false;

        return true;
    } 

    /// <summary>
    /// Starts execution: localises the option words once, clears the slot caches and sets first, so
    /// the next FixedUpdate warms up before cycling.
    /// </summary>
    public void run () { // load scripted actions into memory
        // optionlangfixed stops iseditor.iS_fixoptions from running again on later runs.
        if (myiS.optionlangfixed==0) { // fix it once for language change
            iseditor.iS_fixoptions(ref myiS,this.gameObject);
            myiS.optionlangfixed=1;
        }
        talsaromain.pleaserefreshpanelobject=true;
        is_clean (ref myiS);
        first = 1;
        myiS.runing=1;
        msystem mys = this.gameObject.GetComponent<msystem>();
        if (mys!=null)
            mys.progmondechange (true);
    }
    /// <summary>
    /// Stops cycling by clearing runing. Block and variable state are kept until the next run
    /// rebuilds them.
    /// </summary>
    public void stop () {
        talsaromain.pleaserefreshpanelobject=true;
        msystem mys = this.gameObject.GetComponent<msystem>();
        if (mys!=null)
            mys.progmondechange (false);
        myiS.runing=0;
    }


    /// <summary>
    /// TickCount from the end of the previous cycle, used to compute cycletime.
    /// </summary>
    int lastpfc;
}
