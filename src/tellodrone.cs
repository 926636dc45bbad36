/*
 * Connects a drone, driven through the dronemanage component DM, to two programming front ends:
 * block programs run by the interpretor component and Python scripts run by the PythonSharp
 * machine that ipython sets up. Start subscribes this component's handlers to events on the
 * msystem, interpretor and ipython components on the same GameObject. After that, msystem's
 * warmup, terminate and reset events switch the run state and UI, the interpreter calls
 * is_externcycle for each Tello block, and Python calls reach Apply by name. A manual flag set
 * from the UI keeps most of these commands from reaching DM. The component also lets the user
 * recolour the model's "body" materials with a colour picker and mirrors that colour in a UI
 * image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PythonSharp.Language;
using PythonSharp.Error;
using PythonSharp;
using PythonSharp.Exceptions;
using UnityEngine;
using SixThreeZero.UI;
using UnityEngine.UI;

/// <summary>
/// Implements IFunction so that one instance can be stored as the value of every registered Tello
/// function name, with Apply telling the calls apart by the name it receives.
/// </summary>
public class tellodrone: MonoBehaviour, PythonSharp.Language.IFunction
    {
     /// <summary>
     /// Source of the run lifecycle events and of monitoredios; when the component is missing,
     /// Start hooks none of its events.
     /// </summary>
     msystem M;
       
     public dronemanage DM;
     /// <summary>
     /// whenrun is shown from warmup to terminate; anytime is shown at warmup only when
     /// talsaromain.playermode is false.
     /// </summary>
     public GameObject whenrun,anytime;
    
     /// <summary>
     /// Body colour captured when the picker opens, so OnColorCancel can put it back after live
     /// previews have changed the materials.
     /// </summary>
     Color32 saveColor;
     interpretor INTER;
        ipython IPY;
         
     /// <summary>
     /// Pairs each dotted call as written in scripts (o) with the flat name (n) that
     /// ip_addpfunctions registers in the machine environment and that Apply switches on.
     /// </summary>
     static public  ipython.keyword[] keywords={
    
     new  ipython.keyword(){o="tello.takeoff",n="tello_takeoff"},
     new  ipython.keyword(){o="tello.land",n="tello_land"},
     new  ipython.keyword(){o="tello.up",n="tello_up"},
     new  ipython.keyword(){o="tello.down",n="tello_down"},
    
     new  ipython.keyword(){o="tello.right",n="tello_right"},
     new  ipython.keyword(){o="tello.left",n="tello_left"},
     new  ipython.keyword(){o="tello.forward",n="tello_forward"},
     new  ipython.keyword(){o="tello.backward",n="tello_backward"},
     new  ipython.keyword(){o="tello.turncw",n="tello_turncw"},
     new  ipython.keyword(){o="tello.turnacw",n="tello_turnacw"},
     
     

    };
     
     
     /// <summary>
     /// Machine handed over by ip_addpfunctions; kept so the environment registrations belong to
     /// the machine currently in use.
     /// </summary>
     PythonSharp.Machine machine;
     
     public GameObject manualimage,autoimage,actionuis;
       /// <summary>
       /// Set whenever the body colour changes, so the next FixedUpdate copies the material colour
       /// into bodycolor once instead of every frame.
       /// </summary>
       bool uidirty;
     public Image bodycolor;
     
     /// <summary>
     /// Confirm callback of the picker: applies the chosen colour, marks the scene as changed and
     /// asks for interaction to be enabled again after setbodycolor disabled it.
     /// </summary>
     public void OnColorChanged(Color32 col)
     {
         dosetbodycolor(col);
         talsaromain.scenechanged=true;
         talsaromain.pleaseenableinteract=true;
        
     } 
     


    /// <summary>
    /// Live preview callback: only recolours, so interaction stays disabled until the user confirms
    /// or cancels.
    /// </summary>
    public void OnColorChange(Color32 col)
    {
     dosetbodycolor(col);
    }

    /// <summary>
    /// Cancel callback: restores the colour saved in setbodycolor and re-enables interaction
    /// without marking the scene as changed.
    /// </summary>
    public void OnColorCancel()
    {
    dosetbodycolor(saveColor);
    talsaromain.pleaseenableinteract=true;
   
    }


      /// <summary>
      /// The current colour is saved before the picker opens because the preview callback
      /// overwrites the materials while the user is still choosing.
      /// </summary>
      public void setbodycolor()
    {
      
      saveColor=getbodycolor();
      talsaromain.pleasedisableinteract=true;
      UI_ColorPicker.Display(saveColor, true,false, OnColorChanged, OnColorChange, OnColorCancel); //Display color intent.
    }


    /// <summary>
    /// Renderer.material returns a per-renderer instance whose name carries the " (Instance)"
    /// suffix, so everything from the suffix on is cut off before the name is compared with the
    /// base name; for example "body (Instance)" matches "body".
    /// </summary>
    bool issamemat(Material mat1,string name2)
    {
       if(mat1==null) return false;
          
        string s1=mat1.name;
        int i=s1.IndexOf(" (Instance)");
        if(i>=0) 
          s1=s1.Substring(0,i);
        
        return s1==name2;
        
    }

    /// <summary>
    /// Searches all child renderers, inactive ones included, and sets _Color on every renderer
    /// whose material is "body", so several body parts are recoloured together.
    /// </summary>
    void dosetbodycolor(Color32 col)
    {
     uidirty=true;
      Renderer[] renderers = GetComponentsInChildren<Renderer>(true); 
      for(int n=0;n<renderers.Length;n++)
      {
      if(issamemat(renderers[n].material,"body")) renderers[n].material.SetColor("_Color", (Color)col);
      }
    }
    
    
     /// <summary>
     /// Reads _Color from the first child renderer whose material is "body"; the loop leaves n
     /// equal to renderers.Length when none matches.
     /// </summary>
     Color32 getbodycolor()
    {
      Renderer[] renderers = GetComponentsInChildren<Renderer>(true); 
      int n;
      for(n=0;n<renderers.Length;n++)
      {
      if(issamemat(renderers[n].material,"body")) break;
      }
      // Opaque black is returned when no body material is found.
      Color32 c=new Color32(0,0,0,255);
      
      if(n<renderers.Length) 
      {

             c=(Color32)renderers[n].material.GetColor("_Color");
      }
      return c;
    }

 /// <summary>
 /// Reset event from msystem: reinitialises the drone state through DM.init.
 /// </summary>
 void is_externreset()
        {
          DM.init();
        
        }


          /// <summary>
          /// run is true between warmup and terminate; manual is true when the UI has switched to
          /// manual control, and it keeps block and Python movement commands from reaching DM.
          /// </summary>
          bool run;
           bool manual;
        /// <summary>
        /// Warmup before a program runs: clears every import flag, so Apply rejects calls until the
        /// import of tello is reported again, and always starts in automatic mode.
        /// </summary>
        void is_externwarmup()
        {
          DM.gotorun();
          for(int i=0;i<_importloaded.Length;i++)_importloaded[i]=0;
          whenrun.SetActive(true);
          anytime.SetActive(!talsaromain.playermode);
          
          setauto();
           run=true;
        }

        /// <summary>
        /// Also called at the end of Start, so the run UI and the mode images begin hidden.
        /// </summary>
        void is_externterminate()
        {
        run=false;
        autoimage.SetActive(false);
        manualimage.SetActive(false);
      
         whenrun.SetActive(false);
          
        }


        bool progrunning;




       void is_debuginfos(uint id,ref List<iscratch._iSi> piS,uint pos,ref string result)
        {
        
        }
        
 
 
 /// <summary>
 /// This handler and the two beside it are subscribed in Start but have empty bodies, so v, result
 /// and the lists they receive are left as passed in.
 /// </summary>
 void is_externvalue(uint id,ref iscratch._iS piS,ref double v,uint pos,uint poscvalue)
        {
         
        }
        
        
          void is_externbvalue(uint id,ref iscratch._iS piS,ref bool v,uint pos,uint poscvalue)
        {
         
        }
        
        /// <summary>
        /// Runs one Tello block. id matches the third field of a frblockdef entry (e000003 is
        /// 0x0E000003). Every case first sends its command to DM unless manual is set, then moves
        /// execution to next if next is not -1, then marks block count as ACTIVE. An id with no
        /// case, such as 0x0E000002, does nothing.
        /// </summary>
        void is_externcycle(uint id,ref iscratch._iS piS,ref int tobeactivated,int next,int count)
        {
         
        iscratch._iSi si;
 
 switch(id)
 
 {
     case 0x0E000000:
      
           if(!manual)DM.takeoff();
           
          
           // A next of -1 leaves tobeactivated as the interpreter passed it.
           if(next!=-1) tobeactivated=next;
           
           // The block entry is read into a local, its stat is updated by ref and the entry is
           // stored back so the change lands in piS._iSis.
           si=piS._iSis[count];
           
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
              break;
     case 0x0E000001:
        if(!manual)DM.land();
        
       

        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
              break;
     
     case 0x0E000003:
        // The block value is divided by 10 before it is added; a block value of 50 raises
        // requestedflylevel by 5.
        if(!manual) DM.requestedflylevel=DM.requestedflylevel+(float)INTER.computevalue(ref piS,(uint)count,1)/10f;
             
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
              break;
      
      case 0x0E000004:
         if(!manual) DM.requestedflylevel=DM.requestedflylevel-(float)INTER.computevalue(ref piS,(uint)count,1)/10f;
             
        
        
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
              break;
      
      
      
    case 0x0E000005:
     
       // Left is rorl with a negated, tenfold-reduced value: 50 becomes -5, while the right block
       // passes +5.
       if(!manual)DM.rorl(-(float)INTER.computevalue(ref piS,(uint)count,1)/10f);
          
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;

        break;
        
    case 0x0E000006:

      if(!manual)
            DM.rorl((float)INTER.computevalue(ref piS,(uint)count,1)/10f);
       
          
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
         break;
  case 0x0E000007:

         if(!manual)DM.forb((float)INTER.computevalue(ref piS,(uint)count,1)/10f);


            
          
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
         break;

   case 0x0E000008:
          if(!manual)DM.forb(-(float)INTER.computevalue(ref piS,(uint)count,1)/10f);

       
          
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
         break;
		    
		    
		    
		    
       
        
   case 0x0E000009:
           // Rotation values are not divided: a block value of 90 adds 90 to requestedrotation,
           // and the anticlockwise case subtracts it.
           if(!manual)DM.requestedrotation=DM.requestedrotation+(float)(INTER.computevalue(ref piS,(uint)count,1));

            
          
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
         break;

   case 0x0E00000A:
      if(!manual) DM.requestedrotation=DM.requestedrotation-(float)(INTER.computevalue(ref piS,(uint)count,1));

      
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
         break;
         
 // Reads the three numeric slots at indices 1, 3 and 5 and the list choice from pccvalues[7]; x, y
 // and z are each divided by 10 before navigatetomp, so 50 becomes 5.
 case 0x0E00000B:
 			  float x=(float)(INTER.computevalue(ref piS,(uint)count,1));
			  float y=(float)(INTER.computevalue(ref piS,(uint)count,3));
			  float z=(float)(INTER.computevalue(ref piS,(uint)count,5));
			  int m=piS._iSis[count].pccvalues[7];
			  
	    					if(!manual) DM.navigatetomp(m,x/10f,y/10f,z/10f);
        if(next!=-1) tobeactivated=next;
               si=piS._iSis[count];
            
            INTER.setstat(ref si.stat,(byte)DETAIL.ACTIVE);

            piS._iSis[count]=si;
	                          break;
	}
    }
    
    /// <summary>
    /// One flag per entry of _imports (index 0 is "tello"); ip_importloaded sets it to 1 and
    /// is_externwarmup clears it.
    /// </summary>
    int[] _importloaded=new int[1];
    string[] _imports={"tello"};
    
     /// <summary>
     /// Handles every Python Tello call. It throws unless the import flag is set, checks that the
     /// number of arguments is exact, parses the single numeric argument and updates DM with the
     /// same scaling as the matching block. Each call returns null.
     /// </summary>
     public object Apply(string name, MonoBehaviour MB,IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
     {
     
     // The check comes before the name switch, so every Tello call fails in the same way until the
     // import has been reported.
     if(_importloaded[0]==0) throw new TypeError("no tello module imported");
     

            switch (name)
            {
            case "tello_turncw":
                {
                
                // Arguments are validated before the manual check, so a wrong call still raises
                // TypeError in manual mode.
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.turncw expect 1 argument");
                    }

			// In manual mode break leaves the switch without touching DM and reaches the final
			// return null.
			if(manual) break;
                    float f=0;
                  // The argument is parsed from its ToString text with float.TryParse; an integer
                  // 90 becomes 90f, and text that does not parse raises TypeError.
                  if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.turncw expect 1 numeric argument");
                    DM.requestedrotation=DM.requestedrotation+f;
                    
               
                    

                    
                    return null;
                    

                }
      
       case "tello_turnacw":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.turnacw expect 1 argument");
                    }

			if(manual) break;
                    float f=0;
                  if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.turnacw expect 1 numeric argument");
                   DM.requestedrotation=DM.requestedrotation-f;
               
                    
               
                    

                    
                    return null;
                    

                }
                
                
      case "tello_up":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.up expect 1 argument");
                    }

			if(manual) break;
			
                    float f=0;
                    if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.up expect 1 numeric argument");
                    // As with the blocks, up(50) raises requestedflylevel by 5.
                    DM.requestedflylevel=DM.requestedflylevel+(f/10f);
               
                    

                    
                    return null;
                    

                }
     
       case "tello_down":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.down expect 1 argument");
                    }

			if(manual) break;
                    float f=0;
                  if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.down expect 1 numeric argument");
                    DM.requestedflylevel=DM.requestedflylevel-(f/10f);
                    
               
                    

                    
                    return null;
                    

                }
 
     case "tello_left":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.left expect 1 argument");
                    }

			if(manual) break;
			
                    float f=0;
                 if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.left expect 1 numeric argument");
                  DM.rorl(-f/10f);
               
                    

                    
                    return null;
                    

                }
     
                
                
     case "tello_right":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.right expect 1 argument");
                    }

 if(manual) break;
			
                    float f=0;
                  if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.right expect 1 numeric argument");
                 DM.rorl((f/10f));
               
                    

                    
                    return null;
                    

                }
                 
 
 case "tello_forward":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.forward expect 1 argument");
                    }

			
 if(manual) break;
                    float f=0;
                    if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.forward expect 1 numeric argument");
                    DM.forb((f/10f));
               
                    

                    
                    return null;
                    

                }

 case "tello_backward":
                {
                
                if(arguments==null ||  arguments.Count!=1 || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.backward expect 1 argument");
                    }

 if(manual) break;
			
                    float f=0;
                    if(!float.TryParse(arguments[0].ToString(),out f)) throw new TypeError(@"tello.backward expect 1 numeric argument");
                    DM.forb(-f/10f);
               
                    

                    
                    return null;
                    

                }
                
           
                 // Unlike the movement calls and the takeoff and land blocks, takeoff and land
                 // here have no manual check, so they reach DM in either mode.
                 case "tello_takeoff":
                {
                
                if((arguments!=null && arguments.Count!=0) || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.takeoff expect no argument");
                    }

			
 
                    DM.takeoff();

                    return null;
                    

                }
                
                
                 case "tello_land":
                {
                
                if((arguments!=null && arguments.Count!=0) || (namedArguments!=null && namedArguments.Count!=0) )
                    {
                        throw new TypeError(@"tello.land expect no argument");
                    }

			    DM.land();
 
                    
                    
                    return null;
                    

                }
                
                

            }
           // Reached after a manual-mode break or for a name with no case, and returns null in
           // both cases.
           return null;
     }
     
     
     
    
     /// <summary>
     /// Block definitions, one per line separated by CRLF, with fields separated by '#'; the third
     /// field is the id handled in is_externcycle and the fourth is the label with {V:...} value
     /// slots. The text is passed through language.gettranslation before use.
     /// </summary>
     string frblockdef="regular#2#e000000#Décoller#000000#101010\r\nregular#2#e000001#Attérir#000000#101010\r\nregular#2#e000003#Monter {V:50}cm#000000#101010\r\nregular#2#e000004#Descendre {V:50}cm#000000#101010\r\nregular#2#e000005#Aller à gauche {V:50}cm#000000#101010\r\nregular#2#e000006#Aller à droite {V:50}cm#000000#101010\r\nregular#2#e000007#Avancer {V:50}cm#000000#101010\r\nregular#2#e000008#Reculer {V:50}cm#000000#101010\r\nregular#2#e000009#Tourner {V:90}degrés sens horaire#000000#101010\r\nregular#2#e00000a#Tourner {V:90}degrés sens anti horaire#000000#101010\r\nregular#2#e00000b#Fly to the mission pad x{V:50}cm y{V:50}cm z{V:50}cm {V[m-1;m1;m2;m3;m4;m5;m6;m7;m8]:m1}#000000#101010";
     string frcatdef="Tello#2#ff6699";
    
     
     
    /// <summary>
    /// Registers this component under each flat name from keywords, so a Python call to one of
    /// these names reaches Apply with that name.
    /// </summary>
    void ip_addpfunctions(ref PythonSharp.Machine _machine)
        {

            
            machine = _machine;

    
       machine.environment.SetValue("tello_takeoff", this);
       machine.environment.SetValue("tello_land", this);
       machine.environment.SetValue("tello_up", this);
       machine.environment.SetValue("tello_down", this);
       machine.environment.SetValue("tello_right", this);
       machine.environment.SetValue("tello_left", this);
       machine.environment.SetValue("tello_forward", this);
       machine.environment.SetValue("tello_backward", this);
       machine.environment.SetValue("tello_turncw", this);
      machine.environment.SetValue("tello_turnacw", this);
     
            return;
        }
    /// <summary>
    /// Entries come in pairs: a call snippet followed by its help text; ip_getpwords picks the
    /// French or English array.
    /// </summary>
    string[] pwordsfr=
    {
      "tello","Bibliothèque pour Tello",
      "tello.takeoff()","tello.takeoff()\nFait décoller le drone",
      "tello.land()","tello.land()\nFait attérir le drone",
      "tello.up(50)","tello.up(<distance en cm>)\nFait monter le drone\nParamètre : distance en cm",
      "tello.down(50)","tello.down(<distance en cm>)\nFait descendre le drone\nParamètre : distance en cm",
      "tello.right(50)","tello.right(<distance en cm>)\nFait déplacer le drone vers la droite\nParamètre : distance en cm",
      "tello.left(50)","tello.left(<distance en cm>)\nFait déplacer le drone vers la gauche\nParamètre : distance en cm",
      "tello.forward(50)","tello.forward(<distance en cm>)\nFait déplacer le drone vers l'avant\nParamètre : distance en cm",
      "tello.backward(50)","tello.backward(<distance en cm>)\nFait déplacer le drone vers l'arrière\nParamètre : distance en cm",
      "tello.turncw(90)","tello.turncw(<angle en degrés>)\nFait tourner le drone dans le sens horaire\nParamètre : angle en dégrés",
      "tello.turnacw(90)","tello.turnacw(<angle en degrés>)\nFait tourner le drone dans le sens anti horaire\nParamètre : angle en dégrés"
    };
    
     string[] pwordsen=
    {
      "tello","Tello library",
      "tello.takeoff()","tello.takeoff()\nMake the drone taking off",
      "tello.land()","tello.land()\nMake the drone landing",
      "tello.up(50)","tello.up(<distance in cm>)\nMove up\nArgument: distance in cm",
      "tello.down(50)","tello.down(<distance in cm>)\nMove down\nArgument: distance in cm",
      "tello.right(50)","tello.right(<distance in cm>)\nMove right\nArgument: distance in cm",
      "tello.left(50)","tello.left(<distance in cm>)\nMove left\nArgument: distance in cm",
      "tello.forward(50)","tello.forward(<distance in cm>)\nMove forward\nArgument: distance in cm",
      "tello.backward(50)","tello.backward(<distance in cm>)\nMove backward\nArgument: distance in cm",
      "tello.turncw(90)","tello.turncw(<angle in degrees>)\nTurn clockwise\nArgument : angle in degrees",
      "tello.turnacw(90)","tello.turnacw(<angle in degrees>)\nTurn anticlockwise\nArgument : angle in degrees"
      
    };
    
    
    /// <summary>
    /// Starter scripts list the available calls as comments and end with "import tello", the module
    /// named in _imports.
    /// </summary>
    string startpythonfr="#Script Python associé au drone Tello mBot\n\n# tello.takeoff()\n# tello.land()\n# tello.up(<distance>)\n# tello.down(<distance>)\n# tello.right(<distance>)\n# tello.left(<distance>)\n# tello.forward(<distance>)\n# tello.backward(<distance>)\n# tello.turncw(<angle>)\n# tello.turnacw(<angle>)\n\n\nimport tello\n\n";
    string startpythonen="#Python script for the Tello drone\n\n# tello.takeoff()\n# tello.land()\n# tello.up(<distance>)\n# tello.down(<distance>)\n# tello.right(<distance>)\n# tello.left(<distance>)\n# tello.forward(<distance>)\n# tello.backward(<distance>)\n# tello.turncw(<angle>)\n# tello.turnacw(<angle>)\n\n\nimport tello\n\n";
    
    /// <summary>
    /// Both strings are translated from the French definitions instead of being kept in separate
    /// per-language copies.
    /// </summary>
    void ip_getscratchblocksandcats(ref string cats,ref string blks)
    {
      cats=language.gettranslation(frcatdef);
        blks=language.gettranslation(frblockdef);
    }
    
    void ip_getrkeywords(ref ipython.keyword[] rkeywords)
    {
        rkeywords=keywords;
    }
    
    void ip_getimports(ref string[] imports)
    {
    
     imports=_imports;
    }
    /// <summary>
    /// pos indexes _imports; with one entry only 0 is valid, and any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    void ip_importloaded(int pos)
    {
      _importloaded[pos]=1;
    }
    
    /// <summary>
    /// Only "fr" selects the French texts; every other language gets English.
    /// </summary>
    void ip_getpwords(ref string[] pwords)
    {
        if(language.newlang=="fr") pwords=pwordsfr;
        else pwords=pwordsen;
    }
    void ip_getstartprog(ref string startprog)
    {
        if(language.newlang=="fr") startprog=startpythonfr;
        else startprog=startpythonen;
    }

        /// <summary>
        /// Looks up the sibling components and hooks only those that exist, so a GameObject without
        /// ipython still runs blocks, and one without interpretor still runs Python.
        /// </summary>
        void Start()
        {
         IPY=this.gameObject.GetComponent<ipython>();
         INTER=this.gameObject.GetComponent<interpretor>();
        
        M=this.gameObject.GetComponent<msystem>();
        if(M)
        {
        M.externprogmodechanged+=ip_externprogmodechanged;
        
        M.getscratchblockandcats+=ip_getscratchblocksandcats;
        

            M.externwarmupeevent+=is_externwarmup;
            M.externterminateevent+=is_externterminate;
             M.externreset+= is_externreset;
        }
         if(INTER)
        {
            INTER.externcycleevent+=is_externcycle;
            INTER.externvalueevent+=is_externvalue;
            INTER.externbvalueevent+=is_externbvalue;
            INTER.externdebuginfosevent+=is_debuginfos;
            
        }
         if(IPY)
        {
         IPY.externgetpwords+=ip_getpwords;
        IPY.externgetstartprog+=ip_getstartprog;
            
        IPY.externgetimports+= ip_getimports;
        IPY.externimportloaded+= ip_importloaded;
        IPY.externaddpfunctions+= ip_addpfunctions;
        
        IPY.externgetrkeywords+= ip_getrkeywords;
        }
      
       // Starts in the terminated state: run is false and the run and mode UI are hidden until the
       // first warmup.
       is_externterminate();
       
       
       }
       
        /// <summary>
        /// Switches to manual control: DM commands from blocks and Python movement calls are
        /// skipped, and the manual image and action UI are shown.
        /// </summary>
        public void setmanual()
        {
         manual=true;
         autoimage.SetActive(false);
         manualimage.SetActive(true);
         actionuis.SetActive(true);
          
       }

        /// <summary>
        /// Returns to automatic control; is_externwarmup also calls this, so each run begins in
        /// automatic mode.
        /// </summary>
        public void setauto()
        {
         manual=false;
         autoimage.SetActive(true);
         manualimage.SetActive(false);
         actionuis.SetActive(false);
        }

        public void ip_externprogmodechanged(bool running)
        {
          progrunning=running;
        }
        
        /// <summary>
        /// Copies the body material colour into the bodycolor image once after each change flagged
        /// by dosetbodycolor, then clears the flag.
        /// </summary>
        void FixedUpdate()
        {
          
        if(uidirty)
        {
         bodycolor.color=getbodycolor();
         uidirty=false;
        }
        
        if(run)
        {
        bool on=M.monitoredios;
          if(manual) 
             
           {
           on=M.monitoredios;
          return;
           }
        
        on=M.monitoredios;
        }
        }
        
        
        void Update()
        {
        }



}
