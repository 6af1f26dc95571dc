/*
 * Lists the kinds of parsed message and declares a parser started by one call and stopped by a
 * write-only flag.
 */
namespace Informatik3.Controller
{
    enum EParseMsg { NONE, UPDATE, DELETE, MAP, MESSAGE, ANSWER, RESULT, CHALLENGE, PLAYER, YOURID, TIME, ONLINE, ENTITIES, PLAYERS, SERVER, INVALID_MESSAGE }

    interface IParser
    {
        void StartParsing();

        bool StopWorking { set; }
    }
}
