/*
 * Runs a user's Python-like program through the PythonSharp interpreter inside Unity. run sets a
 * request that FixedUpdate picks up. That method builds a fresh machine and lets subscribers add
 * functions. It removes comments, rewrites listed names such as time.sleep, compiles, and starts
 * the Corun coroutine. Other components supply data through ref-based events. Errors and output go
 * to the console field, which keeps only its last few lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PythonSharp;
using PythonSharp.Commands;

public class ipython : MonoBehaviour
{
	/// <summary>
	/// 0 means idle, 1 means a run was requested, and 2 means FixedUpdate has started it.
	/// </summary>
	int pleaserunpython=0;
	public string prog="";
	
	
	[Serializable]
	public struct keyword
	{
		public string o;
		public string n;
	};

	/// <summary>
	/// Each o text is replaced by its n name before parsing, as a plain substring swap.
	/// </summary>
	public static keyword[] keywords = new keyword[]{	new keyword(){o="time.sleep",n="time_sleep"},
														new keyword(){o="time.clock",n="time_clock"},
	};



	ICommand command;
	PythonSharp.Machine machine;


	public bool pythonruning=false;
	public bool pythonhasrun=false;
	public TMP_InputField pythonprog;
	int maxline=4;
	
	System.Collections.IEnumerator coroutine;

	bool checkonly=false;

	public TMP_InputField sconsole;


	public delegate void ip_getpwords(ref string[] pwords);
	public event ip_getpwords externgetpwords;

	public delegate void ip_getrkeywords(ref keyword[] prwords);
	public event ip_getrkeywords externgetrkeywords;

	public delegate void ip_getstartprog(ref string startprog);
    public event ip_getstartprog externgetstartprog;

	public delegate void ip_getimports(ref string[] imports);
	public event ip_getimports externgetimports;

	public delegate void ip_importloaded(int pos);
	public event ip_importloaded externimportloaded;

	public delegate void ip_addpfunctions(ref PythonSharp.Machine machine);
	public event ip_addpfunctions externaddpfunctions;

	/// <summary>
	/// Each wrapper raises its event only when it has subscribers. With ref, a subscriber can
	/// supply the value; with none, the caller's value stays as it was.
	/// </summary>
	public void addpfunctions(ref PythonSharp.Machine machine)
	{
		if(externaddpfunctions!=null)
		{
			externaddpfunctions(ref machine);
		}
	}
	public void importloaded(int pos)
	{
		if(externimportloaded!=null)
		{
			externimportloaded(pos);
		}
	}
	public void getimports(ref string[] imports)
	{
		if(externgetimports!=null)
		{
			externgetimports(ref imports);
		}
	}
	public void getpwords(ref string[] pwords)
	{
		if(externgetpwords!=null)
		{
			externgetpwords(ref pwords);
		}
	}
	public void getrkeywords(ref keyword[] rwords)
	{
		if(externgetrkeywords!=null)
		{
			externgetrkeywords(ref rwords);
		}
	}

	public void getstartprog(ref string startprog)
	{
		if(externgetstartprog!=null)
		{
			externgetstartprog(ref startprog);
		}
	}
	
	/// <summary>
	/// Removes text from '#' to the end of the line but keeps the newline, and ignores '#' inside
	/// either quote type. For example, "x=1 # c\n" becomes "x=1 \n".
	/// </summary>
	void replacecomments(ref string s)
	{
		string r="";
		int i;
		bool inquote=false;
		bool insquote=false;
		bool incom=false;

		for(i=0;i<s.Length;i++)
		{
			if(s[i]=='\"' && !incom && !insquote)
			{
				inquote=!inquote;
			}
			if(s[i]=='\'' && !incom && !inquote)
			{
				insquote=!insquote;
			}
			if(!inquote && !insquote)
			{
				if(s[i]=='#')
				{
					incom=true;
				}
			}
			if(incom)
			{
				if(s[i]=='\n')
				{
					incom=false;
				}
			}
			if(!incom)
			{
				r+=s[i];
			}
		}
		s=r;
	}
	
	/// <summary>
	/// Replacement also hits text inside string literals. Names from getrkeywords, read through the
	/// ipython component on this GameObject, are applied after the built-in ones.
	/// </summary>
	void replacekeywords(ref string s)
	{
		int i;
		for(i=0;i<keywords.Length;i++)
		{
			int idx=s.IndexOf(keywords[i].o);
			while(idx>=0)
			{
				s=s.Substring(0,idx)+keywords[i].n+s.Substring(idx+keywords[i].o.Length);
				idx=s.IndexOf(keywords[i].o);
			}
		}
		ipython p=gameObject.GetComponent<ipython>();
		if(p)
		{
			keyword[] rwords=null;
			p.getrkeywords(ref rwords);
			if(rwords!=null)
			{
				int j;
				for(j=0;j<rwords.Length;j++)
				{
					if(rwords[j].o!=null){
						int idx=s.IndexOf(rwords[j].o);
						while(idx>=0)
						{
							s=s.Substring(0,idx)+rwords[j].n+s.Substring(idx+rwords[j].o.Length);
							idx=s.IndexOf(rwords[j].o);
						}
					}
				}
			}
		}
	}

	void FixedUpdate()
    {
		if(pleaserunpython==1)
		{
			pleaserunpython=2;	// to prevent double detection on complex programs
		
			if(pythonprog)
			{
					
				pythonprog.readOnly=true;
			}
			// Stops any earlier run before a new machine is built.
			StopAllCoroutines();
			machine=new PythonSharp.Machine();
			addpfunctions(ref machine);
		
			if(prog.Length>=0)
			{
				string prog2;
				prog2=prog;

				replacecomments(ref prog2);

				replacekeywords(ref prog2);
				
				PythonSharp.Compiler.Parser parser=new PythonSharp.Compiler.Parser(prog2);
				try
				{
					command=parser.CompileCommandList();

					if(command!=null)StartCoroutine("Corun");
				}catch(Exception e)
				{
					// Keeps only the text between the first ':' and the parser stack frame, so the
					// console shows the message without the trace.
					string prem=e.ToString();
					int pos1,pos2;
					pos1=prem.IndexOf(':');
					pos2=prem.IndexOf("at PythonSharp.Compiler.Parser");
					
					if(pos1>0 && pos2>0)
					{
						cout(prem.Substring(pos1+1,pos2-pos1-1));
					}else
					{
						cout(prem);
					}
				}
			}
		}
    }

	public bool hasprogram()
	{
		if(prog==null || prog.Length<=0)
		{
			return false;
		}
		return true;
	}
	public bool isrunning()
	{
		// pythonhasrun stays true after the program ends and is cleared only by stop.
		return hasprogram() && pythonhasrun;
	}
	public void run()
	{
		talsaromain.pleaserefreshpanelobject=true;
		pleaserunpython=1;
	}

	public void stop()
	{
		if(pleaserunpython!=0)
		{
			pleaserunpython=0;
		}
		talsaromain.pleaserefreshpanelobject=true;
		msystem p=this.gameObject.GetComponent<msystem>();
		if(p)
		{
			p.progmondechange(false);
		}
		pythonhasrun=false;
		if(pythonprog)pythonprog.readOnly=false;
		StopAllCoroutines();
	}

	System.Collections.IEnumerator Corun()
	{
		if(sconsole)sconsole.text="";
		pythonruning=true;pythonhasrun=true;
		msystem p=this.gameObject.GetComponent<msystem>();
		if(p)
		{
			p.progmondechange(true);
		}
		
		CoroutineWithData cd=null;
		try
        {
			// Compiling errors are caught here; cd stays null, so nothing is yielded.
			cd=new CoroutineWithData(this, command.Execute(this, machine.Environment));
        }
        catch(Exception e)
        {
        	string prem=e.ToString();
			int pos1,pos2;
			pos1=prem.IndexOf(':');
			pos2=prem.IndexOf("at PythonSharp.Compiler.Parser");
			if(pos1>0 && pos2>0)
			{
				cout(prem.Substring(pos1+1,pos2-pos1-1));
			}else
			{
				cout(prem);
			}
        }
		// In check-only mode the execution coroutine is created but never yielded.
		if(checkonly)
		{
			pythonruning=false;
			checkonly=false;
			StopAllCoroutines();
			yield break;
		}
        if (cd != null)
            yield return cd.coroutine;
		pythonruning=false;
	}
	
	/// <summary>
	/// Counts newlines plus one, so "a\nb" gives 2 and "" gives 1.
	/// </summary>
	int howmanylines(string s)
	{
		int r=1;
		int pos=0;
		do
		{
			pos=s.IndexOf('\n');
			if(pos>=0)
			{
				r++;
			}
			s=s.Substring(pos+1);
		}while(pos>=0);
		return r;
	}

	void supfirstline(ref string s)
	{
		int pos=s.IndexOf('\n');
		if(pos>=0)
		{
			s=s.Substring(pos+1);
		}
	}

	public void cout(string s)
	{
		if(sconsole==null)return;
		sconsole.text+=s;
		

		int hml;
		hml=howmanylines(sconsole.text);

		// Drops one first line for each line over maxline. With maxline 4 and 6 lines, two are
		// removed.
		for(int n=maxline;n<hml;n++)
		{
			string stgt=sconsole.text;
			supfirstline(ref stgt);
			sconsole.text=stgt;
		}
	}

	void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
