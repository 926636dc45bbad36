/*
 * Exchanges encoded commands with one HTTP endpoint over Unity web requests, covering login, user
 * accounts, sessions, scenes, programs, devices and solutions. Each public request method builds a
 * '*'-separated command that starts with a one-letter code, encodes it with CryptString into
 * base-32 text carrying a CRC-16, and starts a coroutine that sends it either as the r query
 * parameter or as the datas form field. Each coroutine takes a reply framed as '!'…'?', decodes
 * the inner part with DecryptString2, stores it in its own answerN field and sets the matching
 * static phaseN to report completion. Callers start a request and then poll phaseN. Update parses
 * the login and account replies into the static license and user fields, and later requests read
 * userid back from those fields.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Analytics;

/// <summary>
/// A MonoBehaviour so it can run coroutines and receive Update. The phase and user fields are
/// static, so every instance shares them, while most answerN fields are per instance and belong to
/// the component that started the request.
/// </summary>
public class xyz : MonoBehaviour
{
    /// <summary>
    /// Base address for every request. GET requests append "?r=" plus the encoded command. POST
    /// requests send the command in a form field.
    /// </summary>
    public static string endpoint = "http://www.server.example/xyz/xyz2.php";
    /// <summary>
    /// Selects whether GetRequest20 unwraps and decodes the device list reply. While false, the raw
    /// response text is stored as it is.
    /// </summary>
    private static bool deviceslistiscrypted = false;

    /// <summary>
    /// Login progress, read and advanced by Update. 0 means idle or just requested, 3 means the
    /// reply is stored in answer, and 4 means Update has parsed it into the license fields.
    /// </summary>
    public static int phase = 0;
    /// <summary>
    /// Each phaseN tracks the request that writes answerN. The starting method sets it to 0, or to
    /// 1 for phase19 and phase24. The coroutine sets it to 3, or to 4 for phase19 and phase24, once
    /// the reply is stored.
    /// </summary>
    public static int phase2 = 0;
    public static int phase3 = 0;
    public static int phase4 = 0;
    public static int phase5 = 0;
    public static int phase6 = 0;
    public static int phase7 = 0;
    public static int phase8 = 0;
    public static int phase9 = 0;
    public static int phase10 = 0;
    public static int phase11 = 0;
    public static int phase12 = 0;
    public static int phase13 = 0;
    public static int phase14 = 0;
    public static int phase15 = 0;
    public static int phase16 = 0;
    public static int phase17 = 0;
    public static int phase18 = 0;
    public static int phase19 = 0;
    public static int phase20 = 0;
    public static int phase21 = 0;
    public static int phase22 = 0;
    public static int phase23 = 0;
    public static int phase24 = 0;
    public static int phase25 = 0;
    public static int phase26 = 0;
    public static int phase27 = 0;
    /// <summary>
    /// Update starts a login automatically once both of these are non-empty and phase is 0.
    /// </summary>
    private string id = "";
    private string pw = "";
    /// <summary>
    /// Decoded reply of the login request. GetRequest sets it to "err" when the body is not a
    /// framed reply.
    /// </summary>
    private string answer = "";
    private string answer2 = "";
    private string answer3 = "";
    private string answer4 = "";
    /// <summary>
    /// Holds the decoded program text from loaduserprog, with '§' already turned back into '*'.
    /// </summary>
    public string answer5 = "";
    private string answer6 = "";
    public string answer7 = "";
    public string answer8 = "";
    public string answer9 = "";
    public string answer10 = "";
    public string answer11 = "";
    public string answer12 = "";
    public string answer13 = "";
    public string answer14 = "";
    public string answer15 = "";
    public string answer16 = "";
    public string answer17 = "";
    public string answer18 = "";
    public string answer19 = "";
    public string answer20 = "";
    public string answer21 = "";
    /// <summary>
    /// These answer fields are static, unlike answer5 to answer21, so every instance reads the same
    /// reply.
    /// </summary>
    public static string answer22 = "";
    public static string answer23 = "";
    public static string answer24 = "";
    public static string answer25 = "";
    public static string answer26 = "";
    public static string answer27 = "";
    /// <summary>
    /// Raw response bytes from loaddevice, filled only when the body is not a framed '!'…'?' reply.
    /// Otherwise it is null.
    /// </summary>
    public byte[] data19;
    /// <summary>
    /// Raw response bytes from loadsolution. Unlike data19, it is not cleared first, so a framed
    /// reply leaves the previous bytes in place.
    /// </summary>
    public byte[] data24;
    /// <summary>
    /// One flag shared by every request coroutine. Each sets it to 1 at start and 0 at the end, so
    /// with overlapping requests it drops to 0 as soon as any one of them finishes.
    /// </summary>
    private int inGR;
    /// <summary>
    /// Filled by Update from a "*OKI*" login reply. License becomes "BADPASSWORD" or "OUTOFDATE"
    /// for other replies longer than four characters.
    /// </summary>
    public static string license = "";
    public static string licensename = "";
    public static string licensedate = "";
    public static string licenseid = "";
    /// <summary>
    /// Filled by Update from the answer2 or answer6 account reply. Many later commands embed
    /// userid, so a login must complete before they carry a real user.
    /// </summary>
    public static string userid = "";
    public static string username = "";
    public static string userstatus = "";
    private void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Starts the login once credentials are present. Phase is set to 1 here, but getwyz resets
        // it to 0 before starting GetRequest, which later sets it to 3.
        if ((phase == 0) && (id != "") && (pw != ""))
        {
            phase = 1;

            getwyz(id, pw);
        }
        // Maps a stored reply to 3 (parse) or 4 (nothing to parse). An empty answer goes straight
        // to 4.
        if (phase == 2)
        {
            if (answer != "")
            {
                phase = 3;
            }
            else
            {
                phase = 4;
            }
        }
        // Parses the account-creation reply. The layout matches the one used for answer2 below.
        if (phase6 == 3)
        {
            // The length check keeps Substring(0, 5) in range. Shorter replies such as "err" leave
            // the user fields untouched, but the phase still moves to 4.
            if (answer6.Length > 4)
            {
                if (answer6.Substring(0, 5) == "*OKI*")
                {
                    // The text after the "*OKI*" prefix is split on '*' into id, name and status.
                    // For example, "*OKI*42*Ann*1" gives userid "42", username "Ann" and
                    // userstatus "1".
                    userid = answer6.Substring(5);
                    int index6 = userid.IndexOf('*');

                    // With no second '*', the whole remainder stays in userid and username keeps
                    // its previous value.
                    if (index6 >= 0)
                    {
                        username = userid.Substring(index6 + 1);
                        userid = userid.Substring(0, index6);
                        index6 = username.IndexOf('*');
                        // Anything after the third '*' stays inside userstatus, because the split
                        // stops at this field.
                        if (index6 >= 0)
                        {
                            userstatus = username.Substring(index6 + 1);
                            username = username.Substring(0, index6);
                        }
                    }
                }
            }
            // Marks the reply as consumed so the parse runs once per request.
            phase6 = 4;
        }
        // Parses the login-by-name reply from getuserxyz, using the same "*OKI*id*name*status"
        // layout as above.
        if (phase2 == 3)
        {
            if (answer2.Length > 4)
            {
                if (answer2.Substring(0, 5) == "*OKI*")
                {
                    userid = answer2.Substring(5);
                    int index2 = userid.IndexOf('*');
                    if (index2 >= 0)
                    {
                        username = userid.Substring(index2 + 1);
                        userid = userid.Substring(0, index2);
                        index2 = username.IndexOf('*');
                        if (index2 >= 0)
                        {
                            userstatus = username.Substring(index2 + 1);
                            username = username.Substring(0, index2);
                        }
                    }
                }
            }
            // Consumed, so a later phase2 == 3 can only come from a new GetRequest2.
            phase2 = 4;
        }
        // Parses the login reply into up to four license fields. Each field is split off only if
        // the previous one contained a '*'.
        if (phase == 3)
        {
            if (answer.Length > 4)
            {
                if (answer.Substring(0, 5) == "*OKI*")
                {
                    // For example, "*OKI*K1*Ann*D*7" gives license "K1", licensename "Ann",
                    // licensedate "D" and licenseid "7".
                    license = answer.Substring(5);
                    int index = license.IndexOf('*');

                    if (index >= 0)
                    {
                        licensename = license.Substring(index + 1);
                        license = license.Substring(0, index);
                        index = licensename.IndexOf('*');
                        if (index >= 0)
                        {
                            licensedate = licensename.Substring(index + 1);
                            licensename = licensename.Substring(0, index);
                            index = licensedate.IndexOf('*');
                            if (index >= 0)
                            {
                                licenseid = licensedate.Substring(index + 1);
                                licensedate = licensedate.Substring(0, index);
                            }
                        }
                    }
                }
                else
                if (answer == "*NOK****")
                {
                    license = "BADPASSWORD";
                }
                else
                {
                    // Any other reply longer than four characters that is not "*OKI*…", including
                    // a partly decoded one, is treated as an expired license.
                    license = "OUTOFDATE";
                }
            }
            // Set even when answer was four characters or shorter, which leaves license unchanged.
            phase = 4;
        }
    }
    /// <summary>
    /// CRC-16 using the reflected polynomial 0xA001 with initial value 0xFFFF and no final XOR. It
    /// reads the first len characters of buff, so len must not exceed buff.Length. An empty input
    /// returns 0xFFFF.
    /// </summary>
    ushort _crc16(string buff, uint len)
    {
        ushort crc = 0xFFFF;

        for (ushort b = 0; b < len; b++)
        {
            // The whole 16-bit character code is folded in. CryptString builds its strings from
            // 8-bit values, so in practice only the low byte varies.
            crc = (ushort)(crc ^ (ushort)buff[b]);

            for (ushort i = 0; i < 8; i++)
            {
                ushort TT;
                if ((crc & 0x0001) == 0)
                {
                    TT = 0;
                }
                else
                {
                    TT = 1;
                }
                // Shifts right and applies the polynomial when the bit shifted out was 1. This is
                // the bitwise form of the reflected CRC, run eight times per character.
                crc = (ushort)(crc >> 1);
                if (TT != 0)
                {
                    crc = (ushort)(((uint)crc) ^ 0xA001);
                }
            }
        }
        return crc;
    }
    /// <summary>
    /// Writes a value in the base given by the number of baseChars, most significant digit first.
    /// Value must be non-negative, because a negative remainder would index before the array.
    /// </summary>
    public static string IntToString(int value, char[] baseChars)
    {
        string result = string.Empty;
        int targetBase = baseChars.Length;

        // A do-while is used so that 0 still yields one digit, baseChars[0].
        do
        {
            // For example, 37 with 36 digits gives "1" then "11". CryptString only passes values
            // from 0 to 31, so each call there yields exactly one character.
            result = baseChars[value % targetBase] + result;
            value = value / targetBase;
        }
        while (value > 0);

        return result;
    }

    /// <summary>
    /// Crypte en base 32. (La sortie ne contient que des caractères de '0' à 'V')
    /// </summary>
    /// <param name="ToCrypt"> Entrée à crypter</param>
    /// <param name="Crypted">Sortie cryptée</param>
    /// <param name="forcerandom">0: initialisation à partir de l'heure, >0 pour forcer l'initialisation</param>
    public void CryptString(string ToCrypt, ref string Crypted, int forcerandom = 0)
    {
        uint inp = 0;
        uint bit = 0;
        uint value;
        string result = "";
        string crypt;
        string rorand = "";

        // Reseeds the shared UnityEngine.Random state, either from the tick count or from
        // forcerandom, which affects any other code drawing from it.
        if (forcerandom == 0)
        {
            Random.InitState(System.Environment.TickCount);
        }
        else
        {
            Random.InitState(forcerandom);
        }
        // The two key characters appended to the payload. DecryptString reads them back from the
        // same position to undo the XOR.
        rorand += 'A';
        rorand += 'A';
        uint i;
        uint l = (uint)ToCrypt.Length;
        string n = "";
        for (i = 0; i < l; i++)
        {
            // XORs each character with the low six bits of key character i & 1. With 'A' that is
            // 0x01, so 'L' (0x4C) becomes 'M' (0x4D). XOR is its own inverse, which lets
            // DecryptString reverse it.
            n += (char)((int)ToCrypt[(int)i] ^ (int)(rorand[(int)i & 1] & 0b111111));
        }
        ToCrypt = n;
        // The layout before packing is the XORed text, then two key characters, then four
        // lowercase hex CRC digits. DecryptString strips them in reverse order.
        ToCrypt += rorand;

        // The CRC covers the XORed text plus the key, not the CRC digits. DecryptString recomputes
        // it over the same span.
        crypt = _crc16(ToCrypt, (uint)ToCrypt.Length).ToString("x4");
        ToCrypt += crypt;
        // Packs the low eight bits of each character, least significant bit first, into 5-bit
        // groups. n characters become ceil(8n/5) symbols. For example, 11 characters (88 bits)
        // give 18 symbols, with the last two bits as zero padding.
        while (inp < ToCrypt.Length)
        {
            value = 0;

            int temp = 1 << (int)bit;
            // Past the end of the string, missing bits read as 0. This is what pads the final
            // symbol.
            if ((inp < ToCrypt.Length) && ((ToCrypt[(int)inp] & temp) != 0))
            {
                value |= 1;
            }
            bit++;
            // Every fifth bit read may cross into the next character. The same advance is repeated
            // after each of the five reads.
            if (bit == 8)
            {
                inp++;
                bit = 0;
            }
            temp = 1 << (int)bit;
            if ((inp < ToCrypt.Length) && ((ToCrypt[(int)inp] & temp) != 0))
            {
                value |= 2;
            }
            bit++;
            if (bit == 8)
            {
                inp++;
                bit = 0;
            }
            temp = 1 << (int)bit;
            if ((inp < ToCrypt.Length) && ((ToCrypt[(int)inp] & temp) != 0))
            {
                value |= 4;
            }
            bit++;
            if (bit == 8)
            {
                inp++;
                bit = 0;
            }
            temp = 1 << (int)bit;
            if ((inp < ToCrypt.Length) && ((ToCrypt[(int)inp] & temp) != 0))
            {
                value |= 8;
            }
            bit++;
            if (bit == 8)
            {
                inp++;
                bit = 0;
            }
            temp = 1 << (int)bit;
            if ((inp < ToCrypt.Length) && ((ToCrypt[(int)inp] & temp) != 0))
            {
                value |= 16;
            }
            bit++;
            if (bit == 8)
            {
                inp++;
                bit = 0;
            }
            // Each 5-bit value maps to one character from '0' to 'V'. The output therefore needs
            // no URL escaping when sent as the r query parameter.
            result = result  + IntToString((int)value, new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' });
        }
        result.ToUpper();
        // Crypted is overwritten in every case. An empty input still produces symbols for the key
        // and CRC.
        Crypted = result;
    }
    /// <summary>
    /// Decodes a reply made of several encoded segments joined by '$' and concatenates their
    /// plaintexts. It returns false as soon as any segment before the last '$' fails.
    /// </summary>
    bool DecryptString2(string Crypted, ref string DeCrypted)
    {
        DeCrypted = "";
        bool rr = false;
        for (; ; )
        {
            // Each pass takes the segment before the next '$'. An empty segment, as in "$$", fails
            // in DecryptString and aborts the whole decode.
            int i = Crypted.IndexOf('$');
            if (i < 0)
            {
                break;
            }
            string s = Crypted.Substring(0, i);
            Crypted = Crypted.Substring(i + 1);
            string d2 = "";
            rr = DecryptString(s, ref d2);
            if (rr == false)
            {
                return false;
            }
            DeCrypted = DeCrypted + d2;
        }
        // The tail after the last '$' is decoded only if non-empty. On failure, DeCrypted keeps
        // the earlier segments but the result is false.
        if (Crypted.Length > 0)
        {
            string d2 = "";
            rr = DecryptString(Crypted, ref d2);
            if (rr == true)
            {
                DeCrypted = DeCrypted + d2;
            }
        }
        // An input with no characters at all returns false. An input ending in '$' returns the
        // result of the last segment.
        return rr;
    }

    /// <summary>
    /// Décrypte depuis la base 32. (L'entrée ne peut contenir que des caractères de '0' à 'V')
    /// </summary>
    public bool DecryptString(string Crypted, ref string DeCrypted)
    {
        // Reverses CryptString: unpacks 5-bit symbols into bytes, checks the trailing CRC, then
        // removes the key and undoes the XOR. It returns false on a short input, bad hex or a CRC
        // mismatch.
        string ror = "";
        // Work starts as one NUL per input symbol. That is more than enough, since n symbols carry
        // at most 5n/8 bytes, and bits are only ever ORed in.
        string work = new string('\0', Crypted.Length);
        uint inp = 0, bit = 0, out_p = 0;
        uint crc;
        uint value;
        string result;
        uint i, l;

        while (Crypted.Length > inp)
        {
            byte byt = (byte)Crypted[(int)inp];
            // Digits map to 0 to 9 and letters map from 'A' as 10. Only the low five bits are
            // tested afterwards, so characters outside '0'..'V' are not rejected but decode to
            // other bit patterns.
            if (byt <= '9')
            {
                byt = (byte)(byt - '0');
            }
            else
            {
                byt = (byte)(byt - ('A' - 10));
            }
            // Each set bit of the symbol is ORed into byte out_p at position bit, least
            // significant first, matching the packing order in CryptString.
            if ((byt & 1) != 0)
            {
                string s2 = "";
                if (out_p > 0)
                {
                    // Strings are immutable, so the byte is replaced by rebuilding work as prefix,
                    // new character and suffix.
                    s2 = s2 + work.Substring(0, (int)out_p);
                }
                // Stops before indexing past the end of work.
                if (work.Length <= out_p)
                {
                    return false;
                }

                byte b2 = (byte)work[(int)out_p];
                b2 |= (byte)(1 << (int)bit);
                s2 += ((char)b2).ToString();
                s2 = s2 + work.Substring((int)out_p + 1);
                work = s2;
            }
            // After eight bits the next byte begins, mirroring the bit advance in CryptString. The
            // same step follows each of the five bits.
            if (++bit == 8)
            {
                out_p++;
                bit = 0;
            }
            if ((byt & 2) != 0)
            {
                string s2 = "";
                if (out_p > 0)
                {
                    s2 = s2 + work.Substring(0, (int)out_p);
                }
                if (work.Length <= out_p)
                {
                    return false;
                }

                byte b2 = (byte)work[(int)out_p];
                b2 |= (byte)(1 << (int)bit);
                s2 += ((char)b2).ToString();
                s2 = s2 + work.Substring((int)out_p + 1);
                work = s2;
            }
            if (++bit == 8)
            {
                out_p++;
                bit = 0;
            }
            if ((byt & 4) != 0)
            {
                string s2 = "";
                if (out_p > 0)
                {
                    s2 = s2 + work.Substring(0, (int)out_p);
                }
                if (work.Length <= out_p)
                {
                    return false;
                }

                byte b2 = (byte)work[(int)out_p];
                b2 |= (byte)(1 << (int)bit);
                s2 += ((char)b2).ToString();
                s2 = s2 + work.Substring((int)out_p + 1);
                work = s2;
            }
            if (++bit == 8)
            {
                out_p++;
                bit = 0;
            }
            if ((byt & 8) != 0)
            {
                string s2 = "";
                if (out_p > 0)
                {
                    s2 = s2 + work.Substring(0, (int)out_p);
                }
                if (work.Length <= out_p)
                {
                    return false;
                }

                byte b2 = (byte)work[(int)out_p];
                b2 |= (byte)(1 << (int)bit);
                s2 += ((char)b2).ToString();
                s2 = s2 + work.Substring((int)out_p + 1);
                work = s2;
            }
            if (++bit == 8)
            {
                out_p++;
                bit = 0;
            }
            if ((byt & 16) != 0)
            {
                string s2 = "";
                if (out_p > 0)
                {
                    s2 = s2 + work.Substring(0, (int)out_p);
                }
                if (work.Length <= out_p)
                {
                    return false;
                }

                byte b2 = (byte)work[(int)out_p];
                b2 |= (byte)(1 << (int)bit);
                s2 += ((char)b2).ToString();
                s2 = s2 + work.Substring((int)out_p + 1);
                work = s2;
            }
            if (++bit == 8)
            {
                out_p++;
                bit = 0;
            }
            inp++;
        }
        // After the loop out_p equals the real byte count n, because padding is under 8 bits.
        // After this increment it is n + 1. For 18 symbols (90 bits) that is 11 bytes, so out_p
        // becomes 12.
        out_p++;
        // Rejects inputs that decode to fewer than four bytes, which cannot hold the four CRC
        // digits.
        if (out_p < 5)
        {
            return false;
        }
        // The four hex CRC digits sit at bytes n-4 to n-1. With out_p 12 that means bytes 7 to 10.
        // Bad hex returns false, and case does not matter in the parse.
        try { crc = System.Convert.ToUInt16(work.Substring((int)out_p - 5, 4), 16); }
        catch (System.FormatException) { return false; }
        // Drops the CRC digits, leaving the XORed text plus the two key characters, which is the
        // span CryptString checksummed.
        work = work.Substring(0, (int)out_p - 5);
        if (_crc16(work, out_p - 5) != crc)
        {
            return false;
        }
        // The key characters are the last two bytes before the CRC, at positions 5 and 6 in the
        // 11-byte example.
        ror += work[(int)out_p - 7];
        ror += work[(int)out_p - 6];
        work = work.Substring(0, (int)out_p - 7);
        l = (uint)work.Length;

        result = "";
        for (i = 0; i < l; i++)
        {
            byte tt = (byte)work[(int)i];
            // Applies the same low-six-bit XOR as CryptString, which restores the original
            // characters.
            tt = (byte)(tt ^ (byte)(ror[(int)i & 1] & 0b111111));
            result += ((char)tt).ToString();
        }
        DeCrypted = result;
        return true;
    }

    /// <summary>
    /// Login request coroutine started by getwyz. It stores the decoded reply in answer and sets
    /// phase to 3 so that Update parses it.
    /// </summary>
    IEnumerator GetRequest(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            // Stays "err" unless the body is a framed reply, for example an empty body or any text
            // not wrapped in '!'…'?'.
            answer = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                // Only bodies of at least three characters that start with '!' and end with '?'
                // are decoded. The markers are stripped before decoding.
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    // The success flag is not checked. If decoding fails, answer receives whatever
                    // DecryptString2 left in s, which may be empty or partial.
                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer = s;
                }
            }
            // Set after the reply is stored, so a reader that sees 3 also sees the new answer.
            phase = 3;
        }
        // Runs after the using block has disposed the request.
        inGR = 0;
    }

    IEnumerator GetRequest2(string uri)
    {
        // Reply to getuserxyz. Update parses answer2 when phase2 becomes 3.
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer2 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer2 = s;
                }
            }
            phase2 = 3;
        }
        inGR = 0;
    }

    IEnumerator GetRequest3(string uri)
    {
        // Reply to setuserstatus, stored in answer3 with phase3 set to 3.
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer3 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer3 = s;
                }
            }
            phase3 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST variant used by saveuserprog. The encoded command goes in the datas form field instead
    /// of the URL.
    /// </summary>
    IEnumerator GetRequest4(string uri, string data)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer4 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer4 = s;
                }
            }
            phase4 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST variant used by savescene, whose hex-encoded scene can be long. The reply is stored in
    /// answer7 and signalled by phase7.
    /// </summary>
    IEnumerator GetRequest7(string uri, string data)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer7 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer7 = s;
                }
            }
            phase7 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// POST variant used by saveprog. The reply is stored in answer11 and signalled by phase11.
    /// </summary>
    IEnumerator GetRequest11(string uri, string data)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer11 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer11 = s;
                }
            }
            phase11 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Multipart POST used by savedevice. It carries the encoded command, the icon text and the raw
    /// device bytes.
    /// </summary>
    IEnumerator GetRequest18(string uri, string data, string icon, byte[] bindatas)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);
        form.AddField("icon", icon);
        form.AddBinaryData("bindata", bindatas, "bindata", "multipart/form-data");

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            // Allows up to 600 seconds for the upload. The other requests keep the default
            // timeout.
            webRequest.timeout = 600;
            yield return webRequest.SendWebRequest();

            answer18 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer18 = s;
                }
            }
            phase18 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to loaduserprog, stored in answer5 with phase5 set to 3.
    /// </summary>
    IEnumerator GetRequest5(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer5 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    // Turns '§' back into '*', undoing the replacement in saveuserprog that keeps
                    // program text from clashing with the '*' field separator.
                    s = s.Replace('§', '*');
                    answer5 = s;
                }
            }
            phase5 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to loadscene, stored in answer8 with phase8 set to 3.
    /// </summary>
    IEnumerator GetRequest8(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer8 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer8 = s;
                }
            }
            phase8 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to getscenelist, stored in answer9 with phase9 set to 3.
    /// </summary>
    IEnumerator GetRequest9(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer9 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer9 = s;
                }
            }
            phase9 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to getdeviceslist, stored in answer20 with phase20 set to 3.
    /// </summary>
    IEnumerator GetRequest20(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer20 = "err";
            int l = webRequest.downloadHandler.text.Length;
            // When the flag is set, the reply is unwrapped and decoded like the others. A body
            // that is not framed then leaves "err".
            if (deviceslistiscrypted)
            {
                string t = webRequest.downloadHandler.text;
                if (l > 2)
                {
                    if (t[0] == '!' && t[l - 1] == '?')
                    {
                        string s = "";

                        DecryptString2(t.Substring(1, t.Length - 2), ref s);
                        answer20 = s;
                    }
                }
            }
            else
            {
                // With the flag off, the body text is taken verbatim and not checked for framing.
                answer20 = webRequest.downloadHandler.text;
            }
            phase20 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to checksubuser, stored in answer21 with phase21 set to 3.
    /// </summary>
    IEnumerator GetRequest21(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer21 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer21 = s;
                }
            }
            phase21 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to setsolutionstatus, stored in the static answer23 with phase23 set to 3.
    /// </summary>
    IEnumerator GetRequest23(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer23 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer23 = s;
                }
            }
            phase23 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to loadprog, stored in answer10 with phase10 set to 3.
    /// </summary>
    IEnumerator GetRequest10(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer10 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer10 = s;
                }
            }
            phase10 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to loaddevice. A framed reply is text in answer19, and any other body is kept as raw
    /// bytes in data19.
    /// </summary>
    IEnumerator GetRequest19(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer19 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            // Records whether the body was a framed text reply, which decides whether data19 is
            // filled.
            bool encrypted = false;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer19 = s;
                    encrypted = true;
                }
            }
            // Cleared first, so after a framed reply data19 is null rather than left over from an
            // earlier call.
            data19 = null;
            if (!encrypted)
            {
                data19 = webRequest.downloadHandler.data;
            }
            // Completion value 4 instead of 3. loaddevice starts this phase at 1.
            phase19 = 4;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to loadsolution. It uses the same text-or-bytes split as GetRequest19, but with
    /// answer24 and data24.
    /// </summary>
    IEnumerator GetRequest24(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer24 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            bool encrypted = false;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer24 = s;
                    encrypted = true;
                }
            }
            // Only an unframed body overwrites data24. It is not reset beforehand.
            if (!encrypted)
            {
                data24 = webRequest.downloadHandler.data;
            }
            // Completion value 4. loadsolution starts phase24 at 1.
            phase24 = 4;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to getproglist, stored in answer12 with phase12 set to 3.
    /// </summary>
    IEnumerator GetRequest12(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer12 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer12 = s;
                }
            }
            phase12 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to getuser2xyz, stored in answer13 with phase13 set to 3. Update does not parse it.
    /// </summary>
    IEnumerator GetRequest13(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer13 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer13 = s;
                }
            }
            phase13 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to sessionvalidatexyz, stored in answer14 with phase14 set to 3.
    /// </summary>
    IEnumerator GetRequest14(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer14 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer14 = s;
                }
            }
            phase14 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to sessiondisconnect, stored in answer15 with phase15 set to 3.
    /// </summary>
    IEnumerator GetRequest15(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer15 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer15 = s;
                }
            }
            phase15 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to deletescene, stored in answer16 with phase16 set to 3.
    /// </summary>
    IEnumerator GetRequest16(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer16 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer16 = s;
                }
            }
            phase16 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to deletedevice, stored in the static answer25 with phase25 set to 3.
    /// </summary>
    IEnumerator GetRequest25(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer25 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer25 = s;
                }
            }
            phase25 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to importsharedscene, stored in the static answer26 with phase26 set to 3.
    /// </summary>
    IEnumerator GetRequest26(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer26 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer26 = s;
                }
            }
            phase26 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to getgrpprops, stored in the static answer27 with phase27 set to 3.
    /// </summary>
    IEnumerator GetRequest27(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer27 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer27 = s;
                }
            }
            phase27 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Reply to deleteprog, stored in answer17 with phase17 set to 3.
    /// </summary>
    IEnumerator GetRequest17(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer17 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer17 = s;
                }
            }
            phase17 = 3;
        }
        inGR = 0;
    }
    /// <summary>
    /// Reply to createuserxyz. Update parses answer6 into the user fields when phase6 becomes 3.
    /// </summary>
    IEnumerator GetRequest6(string uri)
    {
        inGR = 1;

        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            answer6 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer6 = s;
                }
            }
            phase6 = 3;
        }
        inGR = 0;
    }

    /// <summary>
    /// Sends the login command "L*id*password" by GET. It returns 0 in every case, and the result
    /// arrives through answer, phase and Update.
    /// </summary>
    private int getwyz(string id, string password)
    {
        phase = 0;
        // Fields are joined with '*' without escaping, so a '*' inside id or password would be
        // read as an extra separator.
        string qry = "L*" + id + "*" + password;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer = "";

        // The coroutine runs until its first yield before this call returns, so the request is
        // already under way.
        StartCoroutine(GetRequest(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "S*id*status" by GET. The result appears in answer3 once phase3 is 3.
    /// </summary>
    public int setuserstatus(string id, string status)
    {
        phase3 = 0;
        string qry = "S*" + id + "*" + status;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer3 = "";

        StartCoroutine(GetRequest3(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "P*id*progid*prog" by POST, because program text can be long. The result appears in
    /// answer4 once phase4 is 3.
    /// </summary>
    public int saveuserprog(string id, string progid, string prog)
    {
        // Replaces every '*' in the program with '§' so it cannot split the command. GetRequest5
        // reverses this when the program is loaded.
        prog = prog.Replace('*', '§');
        phase4 = 0;
        string qry = "P*" + id + "*" + progid + "*" + prog;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer4 = "";

        StartCoroutine(GetRequest4(endpoint, sout));
        return 0;
    }
    /// <summary>
    /// Sends a scene as "X*name*hex*userid" by POST. It needs a completed login for userid, and the
    /// result appears in answer7.
    /// </summary>
    public int savescene(string scenename, byte[] scene)
    {
        phase7 = 0;
        string sout;
        string sceneasstring = "";
        int i;
        int l = scene.Length;
        for (i = 0; i < l; i++)
        {
            // Each byte becomes two uppercase hex digits, so a 3-byte scene {0x0A, 0xFF, 0x01}
            // becomes "0AFF01". The text is twice the byte count before encoding.
            sceneasstring = sceneasstring + scene[i].ToString("X2");
        }
        string q = "X*" + scenename + "*" + sceneasstring + "*" + userid;

        sout = "";
        CryptString(q, ref sout, 0);
        answer7 = "";

        StartCoroutine(GetRequest7(endpoint, sout));
        return 0;
    }
    /// <summary>
    /// Sends a program as "x*name*hex*userid*device" by POST. The lowercase code distinguishes it
    /// from the scene upload, and the result appears in answer11.
    /// </summary>
    public int saveprog(string progname, string device, byte[] prog)
    {
        phase11 = 0;
        string sout;
        string progasstring = "";
        int i;
        int l = prog.Length;
        for (i = 0; i < l; i++)
        {
            progasstring = progasstring + prog[i].ToString("X2");
        }
        string q = "x*" + progname + "*" + progasstring + "*" + userid + "*" + device;

        sout = "";
        CryptString(q, ref sout, 0);
        answer11 = "";

        StartCoroutine(GetRequest11(endpoint, sout));
        return 0;
    }
    /// <summary>
    /// Sends "D*scenename*userid" by GET. The result appears in answer16 once phase16 is 3.
    /// </summary>
    public int deletescene(string scenename)
    {
        phase16 = 0;
        string qry = "D*" + scenename + "*" + userid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer16 = "";

        StartCoroutine(GetRequest16(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "0*deviceid" by GET, without the user id. The result appears in answer25.
    /// </summary>
    public int deletedevice(string deviceid)
    {
        phase25 = 0;
        string qry = "0*" + deviceid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer25 = "";

        StartCoroutine(GetRequest25(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "3*userid*grpname" using the parameter userid, which hides the static field. The
    /// result appears in answer27.
    /// </summary>
    public int getgrpprops(string userid, string grpname)
    {
        phase27 = 0;
        string qry = "3*" + userid + "*" + grpname;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer27 = "";

        StartCoroutine(GetRequest27(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "2*userid*sceneid" using the parameter userid, not the logged-in one. The result
    /// appears in answer26.
    /// </summary>
    public int importsharedscene(string userid, string sceneid)
    {
        phase26 = 0;
        string qry = "2*" + userid + "*" + sceneid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer26 = "";

        StartCoroutine(GetRequest26(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "d*progname*userid*device" by GET. The result appears in answer17.
    /// </summary>
    public int deleteprog(string progname, string device)
    {
        phase17 = 0;
        string qry = "d*" + progname + "*" + userid + "*" + device;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer17 = "";

        StartCoroutine(GetRequest17(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "Y*userid*scenename" by GET. The result appears in answer8 once phase8 is 3.
    /// </summary>
    public int loadscene(string scenename)
    {
        phase8 = 0;
        string qry = "Y*" + userid + "*" + scenename;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer8 = "";

        StartCoroutine(GetRequest8(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "y*userid*progname*device" by GET. The result appears in answer10 once phase10 is 3.
    /// </summary>
    public int loadprog(string progname, string device)
    {
        phase10 = 0;
        string qry = "y*" + userid + "*" + progname + "*" + device;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer10 = "";

        StartCoroutine(GetRequest10(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Requests a device either by name for the logged-in user or by numeric id. The result appears
    /// in answer19 or data19 once phase19 is 4.
    /// </summary>
    public int loaddevice(string name, int id = -1)
    {
        // Starts at 1, unlike most requests, and GetRequest19 finishes at 4. Pollers must test for
        // 4.
        phase19 = 1;
        string qry;
        // The default -1 selects the name lookup, for example "Z*42*Lamp". Any other id sends
        // "Z*7*", with the trailing '*' and no name.
        if (id == -1)
        {
            qry = "Z*" + userid + "*" + name;
        }
        else
        {
            qry = "Z*" + id + "*";
        }
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer19 = "";

        StartCoroutine(GetRequest19(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Uses the lowercase code 'v' to include global scenes and 'V' for the user's own scenes only.
    /// The result appears in answer9.
    /// </summary>
    public int getscenelist(string id, bool getalsoglobal)
    {
        phase9 = 0;
        string qry;
        if (getalsoglobal)
        {
            qry = "v*" + id;
        }
        else
        {
            qry = "V*" + id;
        }
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer9 = "";

        StartCoroutine(GetRequest9(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Uses 'b' to include global devices and 'B' for the user's only. The reply is stored raw or
    /// decoded according to deviceslistiscrypted.
    /// </summary>
    public int getdeviceslist(string userid, bool getalsoglobal)
    {
        phase20 = 0;
        string qry;
        if (getalsoglobal)
        {
            qry = "b*" + userid;
        }
        else
        {
            qry = "B*" + userid;
        }
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer20 = "";

        StartCoroutine(GetRequest20(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Uses 'w' to include global programs and 'W' for the user's only, for the given device. The
    /// result appears in answer12.
    /// </summary>
    public int getproglist(string id, bool getalsoglobal, string device)
    {
        phase12 = 0;
        string qry;
        if (getalsoglobal)
        {
            qry = "w*" + id + "*" + device;
        }
        else
        {
            qry = "W*" + id + "*" + device;
        }
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer12 = "";

        StartCoroutine(GetRequest12(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "p*id*progid" by GET. The result appears in answer5 with '§' restored to '*'.
    /// </summary>
    public int loaduserprog(string id, string progid)
    {
        phase5 = 0;
        string qry = "p*" + id + "*" + progid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer5 = "";

        StartCoroutine(GetRequest5(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Logs in by name with "U*lid*name*password". It clears userid first, so until Update parses
    /// answer2 the user counts as not logged in.
    /// </summary>
    public int getuserxyz(string lid, string name, string password)
    {
        phase2 = 0;
        userid = "";
        string qry = "U*" + lid + "*" + name + "*" + password;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer = "";

        StartCoroutine(GetRequest2(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "H*userid*session" using the Unity Analytics session id. It clears answer rather than
    /// answer14 and does not reset phase14.
    /// </summary>
    public int sessionvalidatexyz()
    {
        string qry = "H*" + userid + "*" + AnalyticsSessionInfo.sessionId.ToString();
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer = "";

        StartCoroutine(GetRequest14(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "h*userid*session", then clears the local user fields.
    /// </summary>
    public int sessiondisconnect()
    {
        string qry = "h*" + userid + "*" + AnalyticsSessionInfo.sessionId.ToString();
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer = "";

        StartCoroutine(GetRequest15(endpoint + "?r=" + sout));
        // Cleared after the URL is built, so the request still carries the old userid.
        userid = "";
        username = "";
        return 0;
    }
    /// <summary>
    /// Looks up a user by name, email and password. userid is cleared, and Update does not restore
    /// it from answer13.
    /// </summary>
    public int getuser2xyz(string name, string email, string password)
    {
        phase13 = 0;
        userid = "";
        string qry = "u*" + name + "*" + email + "*" + password;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer = "";

        StartCoroutine(GetRequest13(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Creates an account with "C*lid*name*password". Update fills userid, username and userstatus
    /// from answer6 on a "*OKI*" reply.
    /// </summary>
    public int createuserxyz(string lid, string name, string password)
    {
        phase6 = 0;
        string qry = "C*" + lid + "*" + name + "*" + password;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer = "";

        StartCoroutine(GetRequest6(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Uploads a device with "z*name*cat*userid" plus icon text and raw bytes in a multipart POST.
    /// The result appears in answer18.
    /// </summary>
    public int savedevice(string name, string cat, string icon, byte[] content)
    {
        phase18 = 0;
        string qry = "z*" + name + "*" + cat + "*" + userid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer18 = "";

        StartCoroutine(GetRequest18(endpoint, sout, icon, content));
        return 0;
    }

    /// <summary>
    /// Sends "O*userid*username*password" using the parameter userid. The result appears in
    /// answer21.
    /// </summary>
    public int checksubuser(string userid, string username, string password)
    {
        phase21 = 0;
        string qry = "O*" + userid + "*" + username + "*" + password;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer21 = "";

        StartCoroutine(GetRequest21(endpoint + "?r=" + sout));
        return 0;
    }

    /// <summary>
    /// Uploads a solution with "o*subuserid*sceneid" and the raw bytes by POST. The result appears
    /// in the static answer22.
    /// </summary>
    public int savesolution(string subuserid, string sceneid, byte[] solution)
    {
        phase22 = 0;
        string qry = "o*" + subuserid + "*" + sceneid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer22 = "";

        StartCoroutine(GetRequest22(endpoint, sout, solution));
        return 0;
    }
    /// <summary>
    /// Starts phase24 at 1. GetRequest24 sets it to 4, with either answer24 text or data24 bytes.
    /// </summary>
    public int loadsolution(string subuserid, string sceneid)
    {
        phase24 = 1;
        string qry = "A*" + subuserid + "*" + sceneid;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer24 = "";

        StartCoroutine(GetRequest24(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Sends "a*subuserid*sceneid*donestatus" by GET. The result appears in answer23.
    /// </summary>
    public int setsolutionstatus(string subuserid, string sceneid, string donestatus)
    {
        phase23 = 0;
        string qry = "a*" + subuserid + "*" + sceneid + "*" + donestatus;
        string sout = "";
        CryptString(qry, ref sout, 0);
        answer23 = "";

        StartCoroutine(GetRequest23(endpoint + "?r=" + sout));
        return 0;
    }
    /// <summary>
    /// Multipart POST for savesolution, with the command in datas and the solution bytes in
    /// bindata. The default timeout applies, unlike GetRequest18.
    /// </summary>
    IEnumerator GetRequest22(string uri, string data, byte[] bindatas)
    {
        inGR = 1;

        WWWForm form = new WWWForm();
        form.AddField("datas", data);
        form.AddBinaryData("bindata", bindatas, "bindata", "multipart/form-data");

        using (UnityWebRequest webRequest = UnityWebRequest.Post(uri, form))
        {
            yield return webRequest.SendWebRequest();

            answer22 = "err";
            int l = webRequest.downloadHandler.text.Length;
            string t = webRequest.downloadHandler.text;
            if (l > 2)
            {
                if (t[0] == '!' && t[l - 1] == '?')
                {
                    string s = "";

                    DecryptString2(t.Substring(1, t.Length - 2), ref s);
                    answer22 = s;
                }
            }
            phase22 = 3;
        }
        inGR = 0;
    }
}
