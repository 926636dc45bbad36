// The challenge of the player mode, told by the manager's program: its number of steps, the steps done, and the
// messages on the console when a step ends, when all are done and when the challenge is lost.
public static class challengehandle
{
    static bool[] done = new bool[0];
    static bool lost;

    public static void initialize(int steps)
    {
        done = new bool[steps > 0 ? steps : 0];
        lost = false;
    }

    // step: from 0
    public static void endstep(int step)
    {
        if (lost || step < 0 || step >= done.Length || done[step]) return;
        done[step] = true;
        iseditor.cout(language.gettranslation("Niveau") + " " + (step + 1) + " " + language.gettranslation("terminé") + "\n");
        if (System.Array.TrueForAll(done, d => d)) iseditor.cout(language.gettranslation("Défi terminé !") + "\n");
    }

    public static void abort(string message)
    {
        lost = true;
        iseditor.cout(language.gettranslation("Perdu") + ": " + message + "\n");
    }
}
