/* Stand-in for the native game core TkNativeDll (the C++ core is not available): exports every CsToCpp_* the C#
 * declares, keeps each class's delegate table and object ids and plain game state, and answers from that state.
 * No game rules beyond what the C# callers need to see things happen, no text database (texts come back as given).
 *
 * Threads: C# runs Update (and the requests it queues for the game thread) only while the main thread waits, so the
 * state needs no locks. After a callback that may suspend the game thread the code checks G.gen: Stop/Start bump it.
 *
 * Slot file <persistentDataPath>/CivGame<slot>.txt (event games: <path>/OnlineData/<Tournament|Challenge>/<mapID>/),
 * one key=value a line, unknown keys ignored:
 *   saveTime, difficulty, age, leaderName, gameMode, civ   header for the load view (civ = team of player 0)
 *   turn=N  gold=N  tutorial=0|1  players=N (2..6)
 *   player<i>=team,era,highway            per civ slot i (team = UCivType 0..24, era 0..3)
 *   map=W,H,seed                          tiles come from the seed unless rows are given:
 *   t<y>=<W digits>  f<y>=<W digits>      tile types (0 Ocean .. 8 Mountains) and fog (0..2) of row y
 *   city=civ,x,y,pop,style[,production,food]   resource=type,x,y
 *   unit=civ,type,x,y,bits,gender[,movesLeft[,carry,powerups,elite]]   (carry: index of the civ's carrying unit, -1 none)
 *   tech=a,b,...  (researched)   research=tech,progress   space=s,c,m (parts built)   objective=i,start,interval
 * Units get indices 0.. per civ in line order; moves per turn come from the unit type table below (UT).
 * Saving: BackToMainMenu -1 writes slot 11 (normal games); an event game (suspend, 0) writes its folder's slot 0.
 * The SaveGame setting event writes the slot it names.
 * Settings file <persistentDataPath>/TkNativeDll.cfg, key=value: server, player_id, session_id, alias,
 * friends=id:alias,id:alias. Start resets all game and session state but the delegate tables and the environment
 * (data path from InitAndroidEnv, language).
 *
 * Triggers (plain, from state):
 *   - MoveCamera(wait 0): at game start and turn start, to the first idle human unit (else the first human city).
 *   - GameSleep(0.3 s) and OnShowEndTurnMask(true/false), ShowEndTurnSandglass, ShowEndturn around each EndTurn.
 *   - SetRateCame(true) when the turn reaches 20.
 *   - Tutorial game: the first SendTutorialEvent of a type shows that step and activates HUD widget <type>.
 *   - Found city: a Settler (any kind) ordered onto its own tile plays uaFOUNDCITY, becomes a city and is removed.
 *   - Heal command plays uaHEAL (moves used); ICBM move order: MoveTo target, WaitICBMFireEnds, moves used.
 *   - Advisor: a turn begins with no research chosen -> AdvisorMenu UCiv_Create + ShowAdvice, on the main thread
 *     (at once when the turn begins there, else at the next main-thread call: SetActiveUnit, view/tutorial events,
 *     ShowMovePath, NeedShowTechPanel).
 *   - PlaySound: "Ambient/Nature" right before OnBeginGame, "BGM/GameMusic" right after it, "UI/Advance_confirm" when
 *     a research completes.
 *   - SetLanguage: when a language is chosen, and again at each Start once one has been (the scene is new).
 *   - Era of civ 0 = researched techs / 6 (never lower); SetEra when it rises.
 *   - GetPlayerRecord when a game begins and a player is signed in; SyncronizePlayerData on SendGameTime (game end)
 *     and when UpdatePlayerConnection signs a player in.
 *   - City production, boarding and combat: see the block at the end of the file.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <pthread.h>
#include <time.h>
#include <unistd.h>
#include <stdarg.h>
#include <sys/stat.h>

#define EX __attribute__((visibility("default")))
typedef int64_t oid;
typedef struct { int *data; int count; } IntArr;
typedef struct { char *str; } CppStr;
typedef struct { int type, who, index, x, y, bits, carry, powerups, elite; } Attr;

#define NCIV 6
#define MAXU 256
#define MAXW 128
#define MAXC 128
#define MAXR 256
#define NTYPE 47
#define ICBM 39
#define INFINITY_CIV 23

/* ---------------- delegate tables (field order = C# _CppDelegates) ---------------- */
typedef struct {
    void (*Log)(const char *); void (*LogWarning)(const char *); void (*LogError)(const char *);
    void (*SetLanguage)(int); void (*InMainThread)(int *); void (*InGameThread)(int *); void (*OnCppDestroy)(oid);
    void (*OnCreateUnit)(void *, void *, int); void (*OnCreateCity)(void *, int, int, int, int, int, int);
    void (*OnCreateResource)(void *, int, int, int); void (*RunSpaceStation)(oid, int *, int, int, int, int);
    void (*UpdateSpaceStationData)(oid, IntArr, const char *, const char *, const char *, const char *, const char *,
                                   const char *, const char *, float, int);
    void (*MoveCamera)(oid, int, int, int, float); void (*PlaySound)(const char *); void (*StopSound)(const char *);
    void (*SetPlayerCount)(int); void (*SetTeam)(int, int); void (*SethighWayUrbanInfrastructure)(int, int);
    void (*SetEra)(int, int); void (*SetLoadingProgress)(oid, float); void (*GameSleep)(oid, float);
    void (*OnBeginGame)(oid); void (*OnEndGame)(oid); void (*OnBeginTurn)(oid); void (*OnEndTurn)(oid);
    void (*InitializeUnitTypeArray)(oid, void *); void (*UpdateUnitTypeArrayRealTime)(oid, int, void *);
    void (*OnShowEndTurnMask)(oid, int); void (*SetRateCame)(oid, int);
} DGame;
typedef struct {
    void (*UCiv_Create)(void *); void (*OnCppDestroy)(oid); void (*UpdateTechInfo)(oid, int, int, int, int);
    void (*UpdateProductionInfo)(oid, IntArr); void (*SetActiveUnitNum)(oid, int, int); void (*ShowEndturn)(oid, int);
    void (*ShowEndTurnSandglass)(oid, int); void (*SetObjectiveTurn)(oid, int, const char *); void (*CombatMode)(oid, int);
    void (*PlayEndTurnAnimation)(oid, int); void (*ActiveTutorialWidget)(oid, int); void (*ShowTutorial)(oid, int);
    void (*SelectUnitWithIndex)(oid, int); void (*SetObjective)(oid, const char *);
    void (*EndEventGame)(oid, int, int, int);
} DUI;
typedef struct {
    void (*UCiv_Create)(void *); void (*OnCppDestroy)(oid); void (*UpdateExtraFile)(oid, const char *);
    void (*SetURLAddress)(const char *); void (*SetPlayerID)(const char *); void (*SetSessionID)(const char *);
    void (*SetPlayerAlias)(const char *); void (*GetPlayerRecord)(oid); void (*SyncronizePlayerData)(void);
    void (*AddFriendIDList)(oid, const char *); void (*SendAchievementCompletionStatus)(oid, const char *);
} DNet;
typedef struct {
    void (*UCiv_Create)(void *); void (*OnCppDestroy)(oid); void (*SetTechListInfo)(oid, int, const char *, const char *);
    void (*SetCityControlList)(oid, IntArr, IntArr); void (*SetTileResInfo)(oid, IntArr);
} DCC;
typedef struct { void (*UCiv_Create)(void *); void (*OnCppDestroy)(oid); void (*SetMapSize)(oid, int, int); void (*SetTile)(oid, int, int, int, int); } DTerrain;
typedef struct {
    void (*OnCppDestroy)(oid); void (*UpdateCityInfo)(oid, int, int);
    void (*UpdateCityProgress)(oid, int, int, int, int, int, int, int);
} DCity;
typedef struct { void (*OnCppDestroy)(oid); } DDestroy;
typedef struct { void (*UCiv_Create)(void *); void (*OnCppDestroy)(oid); } DCreate;
typedef struct { void (*UCiv_Create)(void *); void (*OnCppDestroy)(oid); void (*ShowAdvice)(oid, int, int, const char *); } DAdv;
typedef struct { void (*SetPendingCombat)(int); void (*ShowCombat)(void *, void *, int, int); } DCombat;
typedef struct {
    void (*SetInformationItemState)(IntArr);
    void (*AddCityReportItem)(const char *, const char *, int, int, int, int, const char *, short);
    void (*AddDiplomacyItem)(int, const char *, const char *, const char *, const char *, const char *, const char *);
    void (*ShowDiplomacy)(void);
} DReport;
typedef struct {
    void (*OnCppDestroy)(oid); void (*UpdateAttributes)(oid, void *); void (*SetRotation)(oid, float, float, float);
    void (*SetPos)(oid, int, int); void (*MoveTo)(oid, int, int);
    void (*UpdateMovePath)(oid, int, IntArr, IntArr, IntArr, int); void (*PlaySpecialAnimation)(oid, int, int);
    void (*WaitICBMFireEnds)(void);
} DUnit;

static DGame dG; static DUI dUI; static DNet dNet; static DCC dCC; static DTerrain dTer; static DCity dCity;
static DDestroy dRes, dAch, dCheat, dPedia, dExample; static DCreate dObj, dLoc; static DAdv dAdv;
static DCombat dCombat; static DReport dReport; static DUnit dUnit;

/* native objects handed to C# (their address is the cpp pointer) and the ids C# gave them */
typedef struct { oid id; } Obj;
static Obj oGame, oUI, oCC, oTer, oObj, oLoc, oNet, oAdv;

/* ---------------- state ---------------- */
typedef struct {
    Attr a; oid id; int alive, gender, moves, order, sx, sy, dx, dy, n, k, pending, tx, ty;
} Unit;                                       /* order: 0 none, 1 move, 2 city combat, 3 found city, 4 icbm */
typedef struct { int alive, civ, x, y, pop, style; oid id; int prod, food; } City;
typedef struct { int type, x, y; oid id; } Res;

enum { NTECH = 24 };
/* a tech's name is its number */
static const char *techName(int t) { static char b[16]; snprintf(b, sizeof b, "Tech %d", t); return b; }
static const char *CIVN[22] = { "Alpha", "Bravo", "Charlie", "Delta", "Echo", "Foxtrot", "Golf", "Hotel", "India",
    "Juliet", "Kilo", "Lima", "Mike", "November", "Oscar", "Papa", "Quebec", "Romeo", "Sierra", "Tango", "Uniform", "Victor" };
static const char *TERR[9] = { "Ocean", "Sea", "Grassland", "Plains", "Desert", "Tundra", "Forest", "Hills", "Mountains" };
static const char *ERA[4] = { "Ancient", "Medieval", "Industrial", "Modern" };
static const char *MODE[5] = { "Normal", "Tournament", "Challenge", "Local", "Version" };
static const char *OBJTEXT[4] = { "Found a new city", "Research a technology", "Explore the map", "Build up your army" };
/* attack, defense, moves, cost, era of each UCivUnitType */
static const unsigned char UT[NTYPE][5] = {
    {0,1,1,30,0},{0,1,1,30,0},{0,1,1,30,0},{0,1,1,20,0},{0,1,1,30,0},{0,0,2,40,2},{2,1,1,0,0},{2,1,1,0,0},{2,1,1,0,0},
    {3,1,1,20,0},{4,2,1,25,0},{1,2,1,20,0},{2,1,1,20,0},{3,2,1,25,0},{2,1,2,20,0},{4,2,2,40,1},{5,2,2,45,1},{6,1,1,40,0},
    {8,1,1,40,1},{8,2,1,40,1},{10,1,1,50,2},{5,5,1,40,2},{8,8,1,50,3},{10,6,2,60,3},{10,5,3,80,3},{10,6,3,80,3},
    {1,1,3,40,0},{0,2,4,40,1},{6,6,5,80,2},{12,12,5,120,3},{8,2,5,60,3},{0,4,5,80,3},{1,9,5,120,3},{4,3,10,60,2},
    {8,6,10,80,3},{12,1,8,120,2},{14,5,12,160,3},{16,4,10,160,3},{0,1,8,60,3},{99,0,16,160,3},
    {0,0,1,0,0},{0,0,1,0,0},{0,0,1,0,0},{0,0,1,0,0},{0,0,1,0,0},{0,0,1,0,0},{0,0,1,0,0} };
static const int SPACE_NEED[3] = { 4, 2, 2 };
static const signed char TILEYIELD[9][6] = { {1,0,0,1,0,2},{2,0,0,1,0,2},{2,1,0,0,0,1},{1,2,0,0,0,1},{0,1,0,1,0,0},
    {1,0,0,0,0,0},{1,2,0,0,0,0},{0,3,0,0,0,0},{0,1,1,1,0,0} };

static struct {
    int gen, running, tutorial, turn, gold, players, team[NCIV], era[NCIV], hw[NCIV], W, H, seed;
    unsigned char type[MAXW * MAXW], fog[MAXW * MAXW], trow[MAXW];
    Unit u[NCIV][MAXU]; int nu[NCIV];
    City c[MAXC]; int nc; Res r[MAXR]; int nr;
    unsigned char done[NTECH + 1]; int tech, progress, justDone, space[3];
    int objOn, objI, objStart, objInt;
    int active, rated, advice, last[NTECH], nlast, ccSent;
    unsigned char tutSeen[64];
    char difficulty[64], leader[64];
} G;
/* session settings (reset by Start) and process environment (kept) */
static struct { int mapMode, isEvent, showTut; char mapID[128]; int ntag; char tag[32][64]; int tagN[32]; } S;
static char gPath[512] = ".";
static int gLang = 0, gLangChosen = 0;
static pthread_t gMain;

static int rtInfo[NTYPE];
static int typeArr[53 * 34];

/* ---------------- helpers ---------------- */
static void logf_(int lvl, const char *fmt, ...) __attribute__((format(printf, 2, 3)));
static void logf_(int lvl, const char *fmt, ...)
{
    char b[1024]; va_list ap; va_start(ap, fmt); vsnprintf(b, sizeof b, fmt, ap); va_end(ap);
    void (*f)(const char *) = lvl == 0 ? dG.Log : lvl == 1 ? dG.LogWarning : dG.LogError;
    if (f) f(b); else fprintf(stderr, "TkNativeDll: %s\n", b);
}
static void setStr(CppStr *s, const char *v)
{
    if (!s) return;
    free(s->str);
    size_t n = strlen(v) + 1;
    s->str = malloc(n);
    memcpy(s->str, v, n);
}
static void copyStr(char *d, size_t n, const char *s) { snprintf(d, n, "%s", s ? s : ""); }
static int onMain(void) { return pthread_equal(pthread_self(), gMain); }
static IntArr arr(int *d, int n) { IntArr a = { d, n }; return a; }
static int wrapX(int x) { return G.W > 0 ? ((x % G.W) + G.W) % G.W : x; }
static int T(int x, int y) { return y * MAXW + x; }
static int inMap(int x, int y) { return x >= 0 && x < G.W && y >= 0 && y < G.H; }
static int isSettler(int t) { return t <= 2; }
static int isTransport(int t) { return t == 26 || t == 27 || t == 32 || t == 38; }
/* city production and combat, at the end of the file */
static int savedIndex(int civ, int index);
static void carryAfterMove(Unit *u);
static void citiesTurn(void);
static void cityProgress(const City *c);
static int attack(Unit *u, int x, int y);

static Unit *unitAt(int civ, int i) { return civ >= 0 && civ < NCIV && i >= 0 && i < MAXU && G.u[civ][i].alive ? &G.u[civ][i] : NULL; }
static Unit *unitPtr(void *p)
{
    Unit *u = p;
    if (u < &G.u[0][0] || u >= &G.u[0][0] + NCIV * MAXU || ((char *)u - (char *)&G.u[0][0]) % sizeof(Unit)) return NULL;
    return u->alive ? u : NULL;
}
static City *cityAt(int x, int y)
{
    for (int i = 0; i < G.nc; ++i)
        if (G.c[i].alive && G.c[i].x == x && G.c[i].y == y) return &G.c[i];
    return NULL;
}
static Unit *anyUnitAt(int x, int y, int notCiv)
{
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c]; ++i)
            if (c != notCiv && G.u[c][i].alive && G.u[c][i].a.x == x && G.u[c][i].a.y == y) return &G.u[c][i];
    return NULL;
}
static int idle(const Unit *u)
{
    return u->alive && u->moves > 0 && !u->order && !u->pending && !(u->a.bits & 3) && u->a.type != ICBM;
}
static int idleCount(void)
{
    int n = 0;
    for (int i = 0; i < G.nu[0]; ++i) n += idle(&G.u[0][i]);
    return n;
}
static int humanPop(int *cities)
{
    int p = 0, n = 0;
    for (int i = 0; i < G.nc; ++i)
        if (G.c[i].alive && G.c[i].civ == 0) { p += G.c[i].pop; ++n; }
    if (cities) *cities = n;
    return p;
}
static int science(void) { int n, p = humanPop(&n); return p + n; }
static int techCost(int t) { return 6 + 4 * t; }
static int turnsFor(int remain) { int s = science(); return s > 0 ? (remain + s - 1) / s : -1; }
static int researchedCount(void) { int n = 0; for (int t = 1; t <= NTECH; ++t) n += G.done[t]; return n; }
static int canResearch(void) { return researchedCount() < NTECH; }
static int year(void) { return -4000 + 50 * (G.turn - 1); }

/* ---------------- map ---------------- */
static unsigned hash3(unsigned a, unsigned b, unsigned c)
{
    unsigned h = a * 374761393u + b * 668265263u + c * 2246822519u;
    h = (h ^ (h >> 13)) * 1274126177u;
    return h ^ (h >> 16);
}
static int height(int x, int y)    /* 0..999 value noise over 6-tile cells, wrapping in x */
{
    int cw = (G.W + 5) / 6, gx = x / 6, gy = y / 6, fx = x % 6, fy = y % 6, v[4];
    for (int i = 0; i < 4; ++i) v[i] = hash3(G.seed, (gx + (i & 1)) % cw, gy + (i >> 1)) % 1000;
    int top = v[0] * (6 - fx) + v[1] * fx, bot = v[2] * (6 - fx) + v[3] * fx;
    return (top * (6 - fy) + bot * fy) / 36;
}
static int genTile(int x, int y)
{
    int h = height(x, y), r = hash3(G.seed + 7, x, y) % 100;
    if (h < 380) return 0;
    if (h < 470) return 1;
    if (y == 0 || y == G.H - 1) return 5;
    if (h > 880) return 8;
    if (h > 800) return 7;
    return r < 35 ? 2 : r < 60 ? 3 : r < 72 ? 4 : 6;
}
static void genRows(int all)
{
    for (int y = 0; y < G.H; ++y)
        if (all || !G.trow[y])
            for (int x = 0; x < G.W; ++x) G.type[T(x, y)] = genTile(x, y);
}
static void fogUpdate(int send)
{
    static unsigned char old[MAXW * MAXW];
    memcpy(old, G.fog, sizeof old);
    for (int y = 0; y < G.H; ++y)
        for (int x = 0; x < G.W; ++x)
            if (G.fog[T(x, y)] == 2) G.fog[T(x, y)] = 1;
    for (int c = 0; c < G.nu[0] + G.nc; ++c)
    {
        int px, py;
        if (c < G.nu[0]) { if (!G.u[0][c].alive) continue; px = G.u[0][c].a.x; py = G.u[0][c].a.y; }
        else { City *ct = &G.c[c - G.nu[0]]; if (!ct->alive || ct->civ) continue; px = ct->x; py = ct->y; }
        for (int dy = -2; dy <= 2; ++dy)
            for (int dx = -2; dx <= 2; ++dx)
                if (py + dy >= 0 && py + dy < G.H) G.fog[T(wrapX(px + dx), py + dy)] = 2;
    }
    if (send && dTer.SetTile && oTer.id)
        for (int y = 0; y < G.H; ++y)
            for (int x = 0; x < G.W; ++x)
                if (old[T(x, y)] != G.fog[T(x, y)]) dTer.SetTile(oTer.id, x, y, G.type[T(x, y)], G.fog[T(x, y)]);
}

/* ---------------- HUD ---------------- */
static void hudUnits(void)
{
    int n = idleCount();
    if (dUI.SetActiveUnitNum && oUI.id) dUI.SetActiveUnitNum(oUI.id, n, n == 0);
}
static void hudProduction(int greyed)
{
    static int info[5];
    info[0] = year(); info[1] = G.gold; info[2] = humanPop(NULL); info[3] = science(); info[4] = greyed;
    if (dUI.UpdateProductionInfo && oUI.id) dUI.UpdateProductionInfo(oUI.id, arr(info, 5));
}
static void hudTech(void)
{
    if (!dUI.UpdateTechInfo || !oUI.id) return;
    if (G.tech) dUI.UpdateTechInfo(oUI.id, G.tech, techCost(G.tech), G.progress, turnsFor(techCost(G.tech) - G.progress));
    else if (G.justDone) dUI.UpdateTechInfo(oUI.id, G.justDone, techCost(G.justDone), techCost(G.justDone), 0);
    else dUI.UpdateTechInfo(oUI.id, 0, 0, 0, 0);
}
static void sendTechInfo(void)
{
    if (!dCC.SetTechListInfo || !oCC.id || G.ccSent == oCC.id) return;
    G.ccSent = oCC.id;
    for (int t = 1; t <= NTECH; ++t)
    {
        char des[128];
        snprintf(des, sizeof des, "%s: %d science", techName(t), techCost(t));
        dCC.SetTechListInfo(oCC.id, t, techName(t), des);
    }
}
static void unitTypesRealTime(void)
{
    for (int t = 0; t < NTYPE; ++t)
    {
        rtInfo[t] = UT[t][3] > 0 && UT[t][4] <= G.era[0];
        if (dG.UpdateUnitTypeArrayRealTime && oGame.id) dG.UpdateUnitTypeArrayRealTime(oGame.id, t, &rtInfo[t]);
    }
}
static void turnsText(char *b, size_t n, int turns)
{
    if (turns == 1) snprintf(b, n, "1 turn left");
    else snprintf(b, n, "%d turns left", turns);
}
static void objective(void)
{
    if (!G.objOn || !oUI.id) return;
    int left = G.objStart + G.objInt - G.turn;
    if (left <= 0)
    {
        G.objOn = 0;
        if (dUI.SetObjective) dUI.SetObjective(oUI.id, "");
        return;
    }
    char b[64];
    turnsText(b, sizeof b, left);
    if (dUI.SetObjective) dUI.SetObjective(oUI.id, OBJTEXT[((G.objI % 4) + 4) % 4]);
    if (dUI.SetObjectiveTurn) dUI.SetObjectiveTurn(oUI.id, left, b);
}
static void advice(void)
{
    G.advice = 0;
    if (!G.running || G.tech || !canResearch() || !dAdv.UCiv_Create) return;
    oAdv.id = 0;
    dAdv.UCiv_Create(&oAdv);
    if (oAdv.id && dAdv.ShowAdvice) dAdv.ShowAdvice(oAdv.id, 2, 1, "Choose a technology to research");
}
static void flushMain(void)
{
    if (G.advice && onMain()) advice();
}
static void wantAdvice(void)
{
    G.advice = G.running && !G.tech && canResearch();
    flushMain();
}
static void cameraToFirst(void)
{
    int x = -1, y = -1;
    for (int i = 0; i < G.nu[0] && x < 0; ++i)
        if (idle(&G.u[0][i])) { x = G.u[0][i].a.x; y = G.u[0][i].a.y; }
    for (int i = 0; i < G.nc && x < 0; ++i)
        if (G.c[i].alive && G.c[i].civ == 0) { x = G.c[i].x; y = G.c[i].y; }
    if (x >= 0 && dG.MoveCamera && oGame.id) dG.MoveCamera(oGame.id, x, y, 0, 0);
}
static void chooseTech(int t)
{
    if (t < 1 || t > NTECH || G.done[t]) return;
    if (t != G.tech) G.progress = 0;
    G.tech = t;
    G.justDone = 0;
    G.advice = 0;
    hudTech();
}

/* ---------------- slots ---------------- */
static int isEvent(void) { return (S.isEvent || S.mapMode == 1 || S.mapMode == 2) && S.mapID[0]; }
static void eventDir(char *b, size_t n)
{
    snprintf(b, n, "%s/OnlineData/%s/%s/", gPath, S.mapMode == 1 ? "Tournament" : "Challenge", S.mapID);
}
static void slotPath(char *b, size_t n, int slot)
{
    char d[1024];
    if (isEvent()) eventDir(d, sizeof d);
    else snprintf(d, sizeof d, "%s/", gPath);
    snprintf(b, n, "%sCivGame%d.txt", d, slot);
}
static void resetGame(void)
{
    int gen = G.gen;
    memset(&G, 0, sizeof G);
    G.gen = gen + 1;
    G.active = -1;
}
static int parseSlot(FILE *f)
{
    char line[1024];
    int i, a[10];
    G.W = 40; G.H = 24; G.seed = 1; G.turn = 1; G.players = 0;
    for (i = 0; i < NCIV; ++i) G.team[i] = i;
    while (fgets(line, sizeof line, f))
    {
        line[strcspn(line, "\r\n")] = 0;
        char *v = strchr(line, '=');
        if (!v) continue;
        *v++ = 0;
        const char *k = line;
        if (!strcmp(k, "turn")) G.turn = atoi(v) > 0 ? atoi(v) : 1;
        else if (!strcmp(k, "gold")) G.gold = atoi(v);
        else if (!strcmp(k, "tutorial")) G.tutorial = atoi(v) != 0;
        else if (!strcmp(k, "difficulty")) copyStr(G.difficulty, sizeof G.difficulty, v);
        else if (!strcmp(k, "leaderName")) copyStr(G.leader, sizeof G.leader, v);
        else if (!strcmp(k, "players")) G.players = atoi(v);
        else if (sscanf(k, "player%d", &i) == 1 && i >= 0 && i < NCIV)
        {
            a[0] = i; a[1] = 0; a[2] = 0;
            sscanf(v, "%d,%d,%d", &a[0], &a[1], &a[2]);
            G.team[i] = a[0] >= 0 && a[0] <= 24 ? a[0] : i;
            G.era[i] = a[1] >= 0 && a[1] < 4 ? a[1] : 0;
            G.hw[i] = a[2];
        }
        else if (!strcmp(k, "map"))
        {
            sscanf(v, "%d,%d,%d", &G.W, &G.H, &G.seed);
            if (G.W < 1 || G.W > MAXW) G.W = 40;
            if (G.H < 1 || G.H > MAXW) G.H = 24;
        }
        else if ((k[0] == 't' || k[0] == 'f') && sscanf(k + 1, "%d", &i) == 1 && i >= 0 && i < MAXW)
        {
            for (int x = 0; x < MAXW && v[x] >= '0' && v[x] <= '9'; ++x)
            {
                if (k[0] == 't') G.type[T(x, i)] = v[x] - '0' > 8 ? 8 : v[x] - '0';
                else G.fog[T(x, i)] = v[x] - '0' > 2 ? 2 : v[x] - '0';
            }
            if (k[0] == 't') G.trow[i] = 1;
        }
        else if (!strcmp(k, "city") && G.nc < MAXC && (a[5] = a[6] = 0, sscanf(v, "%d,%d,%d,%d,%d,%d,%d", &a[0], &a[1], &a[2],
                 &a[3], &a[4], &a[5], &a[6]) >= 5) && a[0] >= 0 && a[0] < NCIV)
        {
            City *c = &G.c[G.nc];
            c->alive = 1; c->civ = a[0]; c->x = a[1]; c->y = a[2]; c->pop = a[3] > 0 ? a[3] : 1; c->style = a[4];
            c->id = 0; c->prod = a[5] > 0 ? a[5] : 0; c->food = a[6] > 0 ? a[6] : 0;
            G.nc++;
        }
        else if (!strcmp(k, "resource") && G.nr < MAXR && sscanf(v, "%d,%d,%d", &a[0], &a[1], &a[2]) == 3 && a[0] >= 0 && a[0] < 3)
        {
            G.r[G.nr].type = a[0]; G.r[G.nr].x = a[1]; G.r[G.nr].y = a[2];
            G.nr++;
        }
        else if (!strcmp(k, "unit"))
        {
            a[6] = a[7] = -1; a[8] = a[9] = 0;
            if (sscanf(v, "%d,%d,%d,%d,%d,%d,%d,%d,%d,%d", &a[0], &a[1], &a[2], &a[3], &a[4], &a[5], &a[6], &a[7], &a[8], &a[9]) < 6
                || a[0] < 0 || a[0] >= NCIV || a[1] < 0 || a[1] >= NTYPE || G.nu[a[0]] >= MAXU) continue;
            Unit *u = &G.u[a[0]][G.nu[a[0]]];
            u->alive = 1;
            u->a.type = a[1]; u->a.who = a[0]; u->a.index = G.nu[a[0]]++; u->a.x = a[2]; u->a.y = a[3];
            u->a.bits = a[4] & 3; u->a.carry = a[7] >= 0 ? a[7] : -1; u->a.powerups = a[8]; u->a.elite = a[9];
            u->gender = a[5] == 1;
            u->moves = a[6] >= 0 && a[6] <= UT[a[1]][2] ? a[6] : UT[a[1]][2];
        }
        else if (!strcmp(k, "tech"))
            for (char *p = v; *p; )
            {
                int t = (int)strtol(p, &p, 10);
                if (t >= 1 && t <= NTECH) G.done[t] = 1;
                while (*p == ',' || *p == ' ') ++p;
                if (*p && (*p < '0' || *p > '9')) break;
            }
        else if (!strcmp(k, "research")) sscanf(v, "%d,%d", &G.tech, &G.progress);
        else if (!strcmp(k, "space")) sscanf(v, "%d,%d,%d", &G.space[0], &G.space[1], &G.space[2]);
        else if (!strcmp(k, "objective") && sscanf(v, "%d,%d,%d", &G.objI, &G.objStart, &G.objInt) == 3) G.objOn = 1;
    }
    int maxCiv = 1;
    for (i = 0; i < NCIV; ++i)
        if (G.nu[i]) maxCiv = i;
    for (i = 0; i < G.nc; ++i)
        if (G.c[i].civ > maxCiv) maxCiv = G.c[i].civ;
    if (G.players < maxCiv + 1) G.players = maxCiv + 1;
    if (G.players < 2) G.players = 2;
    if (G.players > NCIV) G.players = NCIV;
    if (G.tech < 1 || G.tech > NTECH || G.done[G.tech]) { G.tech = 0; G.progress = 0; }
    for (i = 0; i < 3; ++i) if (G.space[i] < 0) G.space[i] = 0;
    /* positions wrap in x and clamp in y */
    for (int c = 0; c < NCIV; ++c)
        for (i = 0; i < G.nu[c]; ++i)
        {
            Unit *u = &G.u[c][i];
            u->a.x = wrapX(u->a.x);
            u->a.y = u->a.y < 0 ? 0 : u->a.y >= G.H ? G.H - 1 : u->a.y;
        }
    for (i = 0; i < G.nc; ++i) { G.c[i].x = wrapX(G.c[i].x); if (!inMap(G.c[i].x, G.c[i].y)) G.c[i].alive = 0; }
    for (i = 0; i < G.nr; ++i) { G.r[i].x = wrapX(G.r[i].x); if (!inMap(G.r[i].x, G.r[i].y)) G.r[i].type = -1; }
    genRows(0);
    return 1;
}
static int saveSlot(int slot)
{
    char path[1200], tbuf[64];
    if (isEvent())
    {
        char d[1024];
        eventDir(d, sizeof d);
        for (char *p = d + strlen(gPath) + 1; *p; ++p)
            if (*p == '/') { *p = 0; mkdir(d, 0755); *p = '/'; }
    }
    slotPath(path, sizeof path, slot);
    FILE *f = fopen(path, "w");
    if (!f) { logf_(1, "Cannot write %s", path); return 0; }
    time_t now = time(NULL);
    strftime(tbuf, sizeof tbuf, "%Y-%m-%d %H:%M", localtime(&now));
    fprintf(f, "saveTime=%s\ndifficulty=%s\nage=%s\nleaderName=%s\ngameMode=%s\nciv=%d\n", tbuf,
            G.difficulty[0] ? G.difficulty : "Normal", ERA[G.era[0]], G.leader[0] ? G.leader : "Leader",
            MODE[S.mapMode >= 0 && S.mapMode < 5 ? S.mapMode : 0], G.team[0]);
    fprintf(f, "turn=%d\ngold=%d\ntutorial=%d\nplayers=%d\n", G.turn, G.gold, G.tutorial, G.players);
    for (int i = 0; i < G.players; ++i) fprintf(f, "player%d=%d,%d,%d\n", i, G.team[i], G.era[i], G.hw[i]);
    fprintf(f, "map=%d,%d,%d\n", G.W, G.H, G.seed);
    for (int k = 0; k < 2; ++k)
        for (int y = 0; y < G.H; ++y)
        {
            fprintf(f, "%c%d=", k ? 'f' : 't', y);
            for (int x = 0; x < G.W; ++x) fputc('0' + (k ? G.fog : G.type)[T(x, y)], f);
            fputc('\n', f);
        }
    for (int i = 0; i < G.nc; ++i)
        if (G.c[i].alive)
            fprintf(f, "city=%d,%d,%d,%d,%d,%d,%d\n", G.c[i].civ, G.c[i].x, G.c[i].y, G.c[i].pop, G.c[i].style, G.c[i].prod, G.c[i].food);
    for (int i = 0; i < G.nr; ++i)
        if (G.r[i].type >= 0) fprintf(f, "resource=%d,%d,%d\n", G.r[i].type, G.r[i].x, G.r[i].y);
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c]; ++i)
        {
            Unit *u = &G.u[c][i];
            if (u->alive)
                fprintf(f, "unit=%d,%d,%d,%d,%d,%d,%d,%d,%d,%d\n", c, u->a.type, u->pending ? u->tx : u->a.x,
                        u->pending ? u->ty : u->a.y, u->a.bits, u->gender, u->moves, savedIndex(c, u->a.carry), u->a.powerups, u->a.elite);
        }
    fprintf(f, "tech=");
    for (int t = 1, first = 1; t <= NTECH; ++t)
        if (G.done[t]) { fprintf(f, first ? "%d" : ",%d", t); first = 0; }
    fprintf(f, "\nresearch=%d,%d\nspace=%d,%d,%d\n", G.tech, G.progress, G.space[0], G.space[1], G.space[2]);
    if (G.objOn) fprintf(f, "objective=%d,%d,%d\n", G.objI, G.objStart, G.objInt);
    fclose(f);
    logf_(0, "Game saved to %s", path);
    if (isEvent() && dNet.UpdateExtraFile && oNet.id)
    {
        char d[1024];
        eventDir(d, sizeof d);
        dNet.UpdateExtraFile(oNet.id, d);
    }
    return 1;
}

/* ---------------- network settings file ---------------- */
static int cfg(const char *key, char *out, size_t n)
{
    char path[1100], line[1024];
    snprintf(path, sizeof path, "%s/TkNativeDll.cfg", gPath);
    FILE *f = fopen(path, "r");
    if (!f) return 0;
    int found = 0;
    size_t kl = strlen(key);
    while (!found && fgets(line, sizeof line, f))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (!strncmp(line, key, kl) && line[kl] == '=' && line[kl + 1])
        {
            copyStr(out, n, line + kl + 1);
            found = 1;
        }
    }
    fclose(f);
    return found;
}
static int signedIn(void) { char b[256]; return cfg("player_id", b, sizeof b); }

/* ---------------- event games ----------------
 * An event game loads its folder's CivGame<slot>.txt, else the package's own CivGame.txt. The package's
 * CivGame.civscen holds its rules, key=value a line: turns=N (the game ends once N turns are played) and
 * stars=a,b,c (the score each star needs). Score = gold + 10 * population of the human cities + 5 * researched
 * techs. At the end the folder's slot 0 is removed, the game stops and UCivGameUI.EndEventGame gets the result. */
static struct { int turns, nstar, star[3]; } EV;
static FILE *eventFile(const char *name, char *path, size_t n)
{
    char d[1024];
    eventDir(d, sizeof d);
    snprintf(path, n, "%s%s", d, name);
    return fopen(path, "r");
}
static void eventRules(void)
{
    char path[1200], line[256];
    memset(&EV, 0, sizeof EV);
    FILE *f = eventFile("CivGame.civscen", path, sizeof path);
    if (!f) return;
    while (fgets(line, sizeof line, f))
    {
        sscanf(line, "turns=%d", &EV.turns);
        int k = sscanf(line, "stars=%d,%d,%d", &EV.star[0], &EV.star[1], &EV.star[2]);
        if (k > 0) EV.nstar = k;
    }
    fclose(f);
}
static int eventOver(void)
{
    if (!isEvent() || EV.turns <= 0 || G.turn <= EV.turns) return 0;
    int score = G.gold + 10 * humanPop(NULL) + 5 * researchedCount(), stars = 0;
    for (int i = 0; i < EV.nstar; ++i) stars += score >= EV.star[i];
    char path[1200];
    slotPath(path, sizeof path, 0);
    remove(path);
    G.running = 0;
    logf_(0, "Event %s over after %d turns: score %d, %d stars", S.mapID, EV.turns, score, stars);
    if (dUI.EndEventGame && oUI.id) dUI.EndEventGame(oUI.id, score, EV.turns, stars);
    return 1;
}

/* ---------------- game flow ---------------- */
static void loadGame(int slot)
{
    char path[1200];
    slotPath(path, sizeof path, slot);
    FILE *f = fopen(path, "r");
    if (!f && isEvent()) f = eventFile("CivGame.txt", path, sizeof path);
    if (!f) { logf_(0, "LoadGame: slot %d has no file %s; no game started", slot, path); return; }
    resetGame();
    parseSlot(f);
    fclose(f);
    if (isEvent()) eventRules();
    G.tutorial |= S.showTut;
    G.running = 1;
    int gen = G.gen;
    logf_(0, "LoadGame: slot %d, turn %d, %d players, map %dx%d", slot, G.turn, G.players, G.W, G.H);
    oid gid = oGame.id;
    if (dG.SetLoadingProgress) dG.SetLoadingProgress(gid, 0.1f);
    if (dG.SetPlayerCount) dG.SetPlayerCount(G.players);
    for (int c = 0; c < G.players; ++c)
    {
        if (dG.SetTeam) dG.SetTeam(c, G.team[c]);
        if (dG.SethighWayUrbanInfrastructure) dG.SethighWayUrbanInfrastructure(c, G.hw[c]);
        if (dG.SetEra) dG.SetEra(c, G.era[c]);
    }
    for (int i = 0; i < 53; ++i)
    {
        int *r = &typeArr[i * 34];
        memset(r, 0, 34 * sizeof(int));
        r[0] = i;
        if (i < NTYPE) r[1] = UT[i][2];
    }
    if (dG.InitializeUnitTypeArray) dG.InitializeUnitTypeArray(gid, typeArr);
    unitTypesRealTime();
    if (dG.SetLoadingProgress) dG.SetLoadingProgress(gid, 0.3f);
    fogUpdate(0);
    if (dTer.SetMapSize && oTer.id)
    {
        dTer.SetMapSize(oTer.id, G.W, G.H);
        for (int y = 0; y < G.H; ++y)
            for (int x = 0; x < G.W; ++x) dTer.SetTile(oTer.id, x, y, G.type[T(x, y)], G.fog[T(x, y)]);
    }
    if (dG.SetLoadingProgress) dG.SetLoadingProgress(gid, 0.5f);
    for (int i = 0; i < G.nc && gen == G.gen; ++i)
        if (G.c[i].alive && dG.OnCreateCity) dG.OnCreateCity(&G.c[i], G.c[i].civ, G.c[i].x, G.c[i].y, G.c[i].style, 0, -1);
    for (int i = 0; i < G.nr && gen == G.gen; ++i)
        if (G.r[i].type >= 0 && dG.OnCreateResource) dG.OnCreateResource(&G.r[i], G.r[i].type, G.r[i].x, G.r[i].y);
    if (dG.SetLoadingProgress) dG.SetLoadingProgress(gid, 0.7f);
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c] && gen == G.gen; ++i)
            if (dG.OnCreateUnit) dG.OnCreateUnit(&G.u[c][i], &G.u[c][i].a, G.u[c][i].gender);
    if (gen != G.gen) return;
    if (dG.SetLoadingProgress) dG.SetLoadingProgress(gid, 0.9f);
    G.ccSent = 0;
    sendTechInfo();
    hudTech();
    hudProduction(0);
    hudUnits();
    if (dUI.ShowEndturn && oUI.id) dUI.ShowEndturn(oUI.id, 1);
    objective();
    if (gen != G.gen) return;
    if (dG.PlaySound) dG.PlaySound("Ambient/Nature");
    if (dG.OnBeginGame) dG.OnBeginGame(gid);
    if (dG.PlaySound) dG.PlaySound("BGM/GameMusic");
    if (dG.OnBeginTurn) dG.OnBeginTurn(gid);
    cameraToFirst();
    if (signedIn() && dNet.GetPlayerRecord && oNet.id) dNet.GetPlayerRecord(oNet.id);
    wantAdvice();
}
static void clearOrder(Unit *u) { u->order = 0; u->n = u->k = 0; }
static void finishMove(Unit *u)
{
    u->pending = 0;
    u->a.x = u->tx; u->a.y = u->ty;
    carryAfterMove(u);
    u->k++;
    if (u->moves > 0) u->moves--;
    if (u->order == 1 && u->k >= u->n) clearOrder(u);
    fogUpdate(1);
    if (u->a.who == 0) hudUnits();
}
static void endTurn(void)
{
    if (!G.running) return;
    int gen = G.gen;
    oid gid = oGame.id, ui = oUI.id;
    if (dG.OnShowEndTurnMask) dG.OnShowEndTurnMask(gid, 1);
    if (ui && dUI.ShowEndturn) dUI.ShowEndturn(ui, 0);
    if (ui && dUI.ShowEndTurnSandglass) dUI.ShowEndTurnSandglass(ui, 1);
    if (ui && dUI.PlayEndTurnAnimation) dUI.PlayEndTurnAnimation(ui, 0);
    if (dG.OnEndTurn) dG.OnEndTurn(gid);
    hudProduction(1);
    if (dG.GameSleep) dG.GameSleep(gid, 0.3f);
    if (gen != G.gen || !G.running) return;
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c]; ++i)
            if (G.u[c][i].alive && G.u[c][i].pending) finishMove(&G.u[c][i]);
    G.gold += humanPop(NULL);
    G.justDone = 0;
    if (G.tech)
    {
        G.progress += science();
        if (G.progress >= techCost(G.tech))
        {
            G.done[G.tech] = 1;
            G.justDone = G.tech;
            G.tech = G.progress = 0;
            logf_(0, "Research complete: %s", techName(G.justDone));
            if (dG.PlaySound) dG.PlaySound("UI/Advance_confirm");
            int era = researchedCount() / 6;
            if (era > 3) era = 3;
            if (era > G.era[0])
            {
                G.era[0] = era;
                if (dG.SetEra) dG.SetEra(0, era);
            }
        }
    }
    G.turn++;
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c]; ++i)
            if (G.u[c][i].alive && G.u[c][i].a.type != ICBM) G.u[c][i].moves = UT[G.u[c][i].a.type][2];
    citiesTurn();
    if (G.turn == 20 && !G.rated && dG.SetRateCame) { G.rated = 1; dG.SetRateCame(gid, 1); }
    if (dG.OnBeginTurn) dG.OnBeginTurn(gid);
    hudProduction(0);
    hudTech();
    unitTypesRealTime();
    objective();
    if (ui && dUI.ShowEndTurnSandglass) dUI.ShowEndTurnSandglass(ui, 0);
    if (ui && dUI.ShowEndturn) dUI.ShowEndturn(ui, 1);
    hudUnits();
    cameraToFirst();
    if (gen != G.gen || !G.running) return;
    if (dG.OnShowEndTurnMask) dG.OnShowEndTurnMask(gid, 0);
    if (eventOver()) return;
    wantAdvice();
}
/* tile k of the straight line from (sx,sy) by (dx,dy) in n steps */
static void lineTile(const Unit *u, int k, int *x, int *y)
{
    int n = u->n > 0 ? u->n : 1, ax = u->dx * k, ay = u->dy * k;
    *x = wrapX(u->sx + (ax >= 0 ? (2 * ax + n) / (2 * n) : -((-2 * ax + n) / (2 * n))));
    *y = u->sy + (ay >= 0 ? (2 * ay + n) / (2 * n) : -((-2 * ay + n) / (2 * n)));
}
static void setLine(Unit *u, int x, int y)
{
    u->sx = u->a.x; u->sy = u->a.y;
    u->dx = x - u->a.x; u->dy = y - u->a.y;
    if (G.W > 0 && u->dx > G.W / 2) u->dx -= G.W;
    if (G.W > 0 && u->dx < -G.W / 2) u->dx += G.W;
    u->n = abs(u->dx) > abs(u->dy) ? abs(u->dx) : abs(u->dy);
    u->k = 0;
}
static void showPath(Unit *u, int x, int y, int combat)
{
    static int px[MAXW * 2], py[MAXW * 2], ps[MAXW * 2];
    Unit tmp = *u;
    setLine(&tmp, x, y);
    for (int i = 0; i <= tmp.n; ++i) { lineTile(&tmp, i, &px[i], &py[i]); ps[i] = i; }
    City *c = cityAt(wrapX(x), y);
    Unit *o = anyUnitAt(wrapX(x), y, -1);
    int des = 0;
    if (combat) des = c && c->civ != u->a.who ? 3 : 0;
    else if (c && c->civ == u->a.who) des = 1;
    else if ((c && c->civ != u->a.who) || (o && o->a.who != u->a.who)) des = UT[u->a.type][0] ? 3 : 0;
    else if (o && o != u && isTransport(o->a.type) && !isTransport(u->a.type) && u->a.type < 26) des = 2;
    if (dUnit.UpdateMovePath && u->id)
        dUnit.UpdateMovePath(u->id, tmp.n + 1, arr(px, tmp.n + 1), arr(py, tmp.n + 1), arr(ps, tmp.n + 1), des);
}
static void foundCity(Unit *u)
{
    int gen = G.gen;
    clearOrder(u);
    if (cityAt(u->a.x, u->a.y) || G.nc >= MAXC) return;
    if (dUnit.PlaySpecialAnimation && u->id) dUnit.PlaySpecialAnimation(u->id, 0, 1);
    if (gen != G.gen || !u->alive) return;
    City *c = &G.c[G.nc++];
    memset(c, 0, sizeof *c);
    c->alive = 1; c->civ = u->a.who; c->x = u->a.x; c->y = u->a.y; c->pop = 1; c->style = G.team[c->civ] % 4;
    logf_(0, "City founded by civ %d at (%d,%d)", c->civ, c->x, c->y);
    if (dG.OnCreateCity) dG.OnCreateCity(c, c->civ, c->x, c->y, c->style, 1, u->a.index);
    u->alive = 0;
    if (dUnit.OnCppDestroy && u->id) dUnit.OnCppDestroy(u->id);
    if (G.active == u->a.index && u->a.who == 0) G.active = -1;
    fogUpdate(1);
    hudUnits();
    hudProduction(0);
    hudTech();
    unitTypesRealTime();
}
static void resolveCombat(Unit *u)
{
    int x, y;
    lineTile(u, u->n, &x, &y);
    if (attack(u, x, y)) return;
    clearOrder(u);
    logf_(0, "City combat of unit %d resolved at (%d,%d)", u->a.index, u->a.x, u->a.y);
    if (dCombat.SetPendingCombat) dCombat.SetPendingCombat(0);
    if (dUI.CombatMode && oUI.id) dUI.CombatMode(oUI.id, 0);
    hudUnits();
}
static void step(void)
{
    int gen = G.gen;
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c]; ++i)
            if (G.u[c][i].alive && G.u[c][i].pending) finishMove(&G.u[c][i]);
    for (int c = 0; c < NCIV; ++c)
        for (int i = 0; i < G.nu[c]; ++i)
        {
            Unit *u = &G.u[c][i];
            if (!u->alive || !u->order) continue;
            if (u->order == 3) { foundCity(u); return; }
            if (u->order == 2 && u->k >= u->n - 1) { resolveCombat(u); return; }
            if (u->k >= u->n) { clearOrder(u); continue; }
            if (u->moves <= 0) continue;
            if (u->order == 4)
            {
                int x, y;
                lineTile(u, u->n, &x, &y);
                clearOrder(u);
                u->moves = 0;
                logf_(0, "ICBM %d fired at (%d,%d)", i, x, y);
                if (dUnit.MoveTo && u->id) dUnit.MoveTo(u->id, x, y);
                if (gen != G.gen) return;
                if (dUnit.WaitICBMFireEnds) dUnit.WaitICBMFireEnds();
                if (gen != G.gen) return;
                hudUnits();
                return;
            }
            lineTile(u, u->k + 1, &u->tx, &u->ty);
            if (attack(u, u->tx, u->ty)) return;
            if (anyUnitAt(u->tx, u->ty, u->a.who)) { clearOrder(u); continue; }
            u->pending = 1;
            if (dUnit.MoveTo && u->id) dUnit.MoveTo(u->id, u->tx, u->ty);
            return;
        }
}

/* ---------------- exports: environment, language ---------------- */
EX void InitAndroidEnv(const char *path, void *assetManager)
{
    (void)assetManager;
    if (path && *path) copyStr(gPath, sizeof gPath, path);
}
EX void CsToCpp_SwitchLanguage(int lang, int adjustChinese)
{
    if (lang < 0 || lang > 9) lang = 0;
    if (adjustChinese && lang == 7 && gLang == 8) lang = 8;   /* keep Traditional when Simplified is asked again */
    gLang = lang;
    gLangChosen = 1;
    if (dG.SetLanguage) dG.SetLanguage(lang);
}
EX void CsToCpp_UCivLocalizeText(CppStr *s) { (void)s; }
EX void CsToCpp_UCivLocalizeTextParamInt(CppStr *s, int param)
{
    if (!s || !s->str) return;
    char num[16];
    const char *src = s->str, *rep = num;
    snprintf(num, sizeof num, "%d", param);
    const char *m = strstr(src, "@NUM"); size_t ml = 4;
    if (!m && (m = strstr(src, "@TERRAIN"))) { ml = 8; rep = param >= 0 && param < 9 ? TERR[param] : num; }
    if (!m) return;
    size_t pre = (size_t)(m - src), rl = strlen(rep), post = strlen(m + ml);
    char *out = malloc(pre + rl + post + 1);
    memcpy(out, src, pre);
    memcpy(out + pre, rep, rl);
    memcpy(out + pre + rl, m + ml, post + 1);
    free(s->str);
    s->str = out;
}

/* ---------------- exports: SetDelegates / SetObjId ---------------- */
EX void CsToCpp_UCivGame_SetDelegates(DGame d) { dG = d; }
EX void CsToCpp_UCivGameUI_SetDelegates(DUI d) { dUI = d; }
EX void CsToCpp_UCivNetwork_SetDelegates(DNet d) { dNet = d; }
EX void CsToCpp_UCivCityControl_SetDelegates(DCC d) { dCC = d; }
EX void CsToCpp_UCivTerrain_SetDelegates(DTerrain d) { dTer = d; }
EX void CsToCpp_UCivCity_SetDelegates(DCity d) { dCity = d; }
EX void CsToCpp_UCivResource_SetDelegates(DDestroy d) { dRes = d; }
EX void CsToCpp_UCivAchievement_SetDelegates(DDestroy d) { dAch = d; }
EX void CsToCpp_UCivCheat_SetDelegates(DDestroy d) { dCheat = d; }
EX void CsToCpp_UCivCivilopedia_SetDelegates(DDestroy d) { dPedia = d; }
EX void CsToCpp_UCivExampleClass_SetDelegates(DDestroy d) { dExample = d; }
EX void CsToCpp_UCivObjective_SetDelegates(DCreate d) { dObj = d; }
EX void CsToCpp_UCivLocalyticsAgent_SetDelegates(DCreate d) { dLoc = d; }
EX void CsToCpp_UCivAdvisorMenu_SetDelegates(DAdv d) { dAdv = d; }
EX void CsToCpp_UCivCombatDisplay_SetDelegates(DCombat d) { dCombat = d; }
EX void CsToCpp_UCivGameReport_SetDelegates(DReport d) { dReport = d; }
EX void CsToCpp_UCivUnit_SetDelegates(DUnit d) { dUnit = d; }

#define SETID(cls, obj) EX void CsToCpp_##cls##_SetObjId(void *p, oid id) { if (p == &obj) obj.id = id; }
SETID(UCivGame, oGame)
SETID(UCivGameUI, oUI)
SETID(UCivNetwork, oNet)
SETID(UCivCityControl, oCC)
SETID(UCivTerrain, oTer)
SETID(UCivObjective, oObj)
SETID(UCivLocalyticsAgent, oLoc)
SETID(UCivAdvisorMenu, oAdv)
EX void CsToCpp_UCivUnit_SetObjId(void *p, oid id)
{
    Unit *u = unitPtr(p);
    if (u) u->id = id;
}
EX void CsToCpp_UCivCity_SetObjId(void *p, oid id)
{
    City *c = p;
    if (c < G.c || c >= G.c + MAXC || !c->alive) return;
    c->id = id;
    if (dCity.UpdateCityInfo && id) dCity.UpdateCityInfo(id, (int)(c - G.c), c->pop);
    cityProgress(c);
}
EX void CsToCpp_UCivResource_SetObjId(void *p, oid id)
{
    Res *r = p;
    if (r >= G.r && r < G.r + MAXR) r->id = id;
}

/* ---------------- exports: UCivGame ---------------- */
EX void *CsToCpp_UCivGame_GetInstance(void) { return &oGame; }
EX void CsToCpp_UCivGame_Start(void *p)
{
    (void)p;
    resetGame();
    memset(&S, 0, sizeof S);
    gMain = pthread_self();
    oUI.id = oNet.id = oCC.id = oTer.id = oObj.id = oLoc.id = oAdv.id = 0;
    if (dNet.UCiv_Create) dNet.UCiv_Create(&oNet);
    if (dUI.UCiv_Create) dUI.UCiv_Create(&oUI);
    if (dCC.UCiv_Create) dCC.UCiv_Create(&oCC);
    if (dTer.UCiv_Create) dTer.UCiv_Create(&oTer);
    if (dObj.UCiv_Create) dObj.UCiv_Create(&oObj);
    if (dLoc.UCiv_Create) dLoc.UCiv_Create(&oLoc);
    if (gLangChosen && dG.SetLanguage) dG.SetLanguage(gLang);
}
EX void CsToCpp_UCivGame_Stop(void *p)
{
    (void)p;
    resetGame();
    if (dG.OnCppDestroy && oGame.id) dG.OnCppDestroy(oGame.id);   /* the core's game object goes: C# saves its settings */
}
EX void CsToCpp_UCivGame_Update(void *p, float dt)
{
    (void)p; (void)dt;
    if (G.running) step();
}
EX void CsToCpp_UCivGame_NeedAuthentication(void *p, int *r) { (void)p; if (r) *r = 1; }
EX void CsToCpp_UCivGame_IsMarketingBuild(void *p, int *r) { (void)p; if (r) *r = 0; }
EX void CsToCpp_UCivGame_IsDistributionBuild(void *p, int *r) { (void)p; if (r) *r = 1; }
EX void CsToCpp_UCivGame_ShowMoreGames(void *p) { (void)p; logf_(0, "ShowMoreGames: no store in this build"); }
EX void CsToCpp_UCivGame_ShowSpaceStation(void *p)
{
    (void)p;
    static int parts[3];
    char t[7][64];
    int built = 0, need = 0, complete = 1, last = -1, x = 0, y = 0, launched = 0;
    if (!G.running) return;
    for (int i = 0; i < 3; ++i)
    {
        parts[i] = G.space[i];
        built += G.space[i] < SPACE_NEED[i] ? G.space[i] : SPACE_NEED[i];
        need += SPACE_NEED[i];
        if (G.space[i] < SPACE_NEED[i]) complete = 0;
        if (G.space[i] > 0) last = i;
    }
    for (int i = 0; i < G.nc; ++i)
        if (G.c[i].alive && G.c[i].civ == 0) { x = G.c[i].x; y = G.c[i].y; break; }
    float progress = built ? (float)built / need : -1.0f;
    snprintf(t[0], 64, "Space Station");
    snprintf(t[1], 64, "%d turns", 20 - 2 * built);
    snprintf(t[2], 64, "%d%%", 100 * G.space[1] / SPACE_NEED[1]);
    snprintf(t[3], 64, "%d t", 100 * (G.space[0] + G.space[1] + G.space[2]));
    snprintf(t[4], 64, "%d years", 20 - 2 * built);
    snprintf(t[5], 64, "%d", 1000 * G.space[2]);
    snprintf(t[6], 64, "%d%%", 100 * built / need);
    if (dG.UpdateSpaceStationData && oGame.id)
        dG.UpdateSpaceStationData(oGame.id, arr(parts, 3), t[0], t[1], t[2], t[3], t[4], t[5], t[6], progress, complete);
    if (built && dG.RunSpaceStation && oGame.id) dG.RunSpaceStation(oGame.id, &launched, INFINITY_CIV, complete ? -1 : last, x, y);
    if (launched) logf_(0, "Space station launched");
}
EX void CsToCpp_UCivGame_SendGameTime(void *p, float time)
{
    (void)p;
    logf_(0, "Game time: %.1f s", time);
    if (signedIn() && dNet.SyncronizePlayerData) dNet.SyncronizePlayerData();
}
EX void CsToCpp_UCivNetwork_UpdateURLAddress(void *p)
{
    (void)p;
    char b[256];
    if (cfg("server", b, sizeof b) && dNet.SetURLAddress) dNet.SetURLAddress(b);
}
EX void CsToCpp_UCivNetwork_UpdatePlayerConnection(void *p)
{
    (void)p;
    char b[256];
    if (cfg("player_id", b, sizeof b) && dNet.SetPlayerID) dNet.SetPlayerID(b);
    if (cfg("session_id", b, sizeof b) && dNet.SetSessionID) dNet.SetSessionID(b);
    if (cfg("alias", b, sizeof b) && dNet.SetPlayerAlias) dNet.SetPlayerAlias(b);
    if (signedIn() && dNet.SyncronizePlayerData) dNet.SyncronizePlayerData();
}
EX void CsToCpp_UCivGame_UpdateURLAddress(void *p) { CsToCpp_UCivNetwork_UpdateURLAddress(p); }
EX void CsToCpp_UCivGame_UpdatePlayerConnection(void *p) { CsToCpp_UCivNetwork_UpdatePlayerConnection(p); }
EX void CsToCpp_UCivGame_TestURLAddress(void *p, const char *url)
{
    (void)p;
    logf_(0, "Test URL address: %s", url ? url : "");
}
EX void CsToCpp_UCivGame_TestLineUpUnits(void *p)
{
    (void)p;
    int x0 = -1, y0 = 0, k = 0;
    for (int i = 0; i < G.nu[0]; ++i)
    {
        Unit *u = &G.u[0][i];
        if (!u->alive) continue;
        if (x0 < 0) { x0 = u->a.x; y0 = u->a.y; }
        clearOrder(u);
        u->a.x = wrapX(x0 + k++); u->a.y = y0;
        if (dUnit.SetPos && u->id) dUnit.SetPos(u->id, u->a.x, u->a.y);
        if (dUnit.SetRotation && u->id) dUnit.SetRotation(u->id, 0, 90, 0);
    }
    fogUpdate(1);
}
EX void CsToCpp_UCivGame_TestMapGeneration(void *p)
{
    (void)p;
    if (!G.running) return;
    G.seed++;
    genRows(1);
    if (dTer.SetTile && oTer.id)
        for (int y = 0; y < G.H; ++y)
            for (int x = 0; x < G.W; ++x) dTer.SetTile(oTer.id, x, y, G.type[T(x, y)], G.fog[T(x, y)]);
    logf_(0, "Map generated from seed %d", G.seed);
}
EX void CsToCpp_UCivGame_TestObjectiveStartTurn(void *p, int i, int start, int interval)
{
    (void)p;
    G.objOn = 1; G.objI = i; G.objStart = start; G.objInt = interval;
    objective();
}
EX void CsToCpp_UCivGame_GetMemoryUsage(void *p, int *r)
{
    (void)p;
    long pages = 0, res = 0;
    FILE *f = fopen("/proc/self/statm", "r");
    if (f) { if (fscanf(f, "%ld %ld", &pages, &res) != 2) res = 0; fclose(f); }
    if (r) *r = (int)(res * (sysconf(_SC_PAGESIZE) / 1024));
}
EX void CsToCpp_UCivGame_GetCurrentTurn(void *p, int *r) { (void)p; if (r) *r = G.turn; }
EX void CsToCpp_UCivGame_GetAppVersion(void *p, CppStr *r) { (void)p; setStr(r, "2.4.0"); }

/* ---------------- the views' rows: city report and diplomacy (UCivGameReport), achievements, civilopedia ----------------
 * CityReport event: one AddCityReportItem per own city (named after its civ and its number among the civ's cities, its
 * size the population, its build the unit it is making; the core keeps no famous people, wonders, buildings or focus).
 * GoDiplomacy: one AddDiplomacyItem per other civ slot (civ -1 until one of its units or cities is on a seen tile;
 * the core keeps no government or happiness, so both are empty), then ShowDiplomacy.
 * Achievements: progress from the game state. Civilopedia: the techs, the civilizations, the terrains. */
static const char *ACH[4][2] = { { "Founder", "Own 4 cities" }, { "Scholar", "Research 12 technologies" },
    { "Ruler", "Play 50 turns" }, { "Astronaut", "Build every space station part" } };
static const int ACHTOTAL[4] = { 4, 12, 50, 8 };
EX void CsToCpp_UCivGameReport_GetItemInfo(int type, int index, CppStr *title, CppStr *icon);
static int cityBuild(const City *c);
static int seenCiv(int c)
{
    for (int i = 0; i < G.nu[c]; ++i)
        if (G.u[c][i].alive && G.fog[T(G.u[c][i].a.x, G.u[c][i].a.y)]) return 1;
    for (int i = 0; i < G.nc; ++i)
        if (G.c[i].alive && G.c[i].civ == c && G.fog[T(G.c[i].x, G.c[i].y)]) return 1;
    return 0;
}
static void reportEvent(int e)
{
    char t[3][48];
    if (e == 2)
    {
        for (int i = 0, n = 0; i < G.nc; ++i)
            if (G.c[i].alive && G.c[i].civ == 0 && dReport.AddCityReportItem)
            {
                snprintf(t[0], sizeof t[0], "%s %d", G.team[0] < 22 ? CIVN[G.team[0]] : "City", ++n);
                dReport.AddCityReportItem(t[0], "", G.c[i].pop, 0, 0, 0, "", (short)cityBuild(&G.c[i]));
            }
        return;
    }
    for (int c = 1; c < NCIV; ++c)
    {
        int units = 0, cities = 0, pop = 0;
        for (int i = 0; i < G.nu[c]; ++i) units += G.u[c][i].alive;
        for (int i = 0; i < G.nc; ++i)
            if (G.c[i].alive && G.c[i].civ == c) { cities++; pop += G.c[i].pop; }
        snprintf(t[0], sizeof t[0], "Units: %d", units);
        snprintf(t[1], sizeof t[1], "Cities: %d", cities);
        snprintf(t[2], sizeof t[2], "Citizens: %d", pop);
        if (dReport.AddDiplomacyItem)
            dReport.AddDiplomacyItem(c < G.players && seenCiv(c) ? G.team[c] : -1, "", "", t[0], t[1], t[2], ERA[G.era[c]]);
    }
    if (dReport.ShowDiplomacy) dReport.ShowDiplomacy();
}
static int achievementValue(int i)
{
    int n = 0;
    if (i == 0) humanPop(&n);
    else if (i == 1) n = researchedCount();
    else if (i == 2) n = G.running ? G.turn - 1 : 0;
    else for (int k = 0; k < 3; ++k) n += G.space[k] < SPACE_NEED[k] ? G.space[k] : SPACE_NEED[k];
    return n < ACHTOTAL[i] ? n : ACHTOTAL[i];
}
EX void CsToCpp_UCivAchievement_GetCount(int *r) { if (r) *r = 4; }
EX void CsToCpp_UCivAchievement_GetInfo(int i, CppStr *name, CppStr *description, CppStr *icon, int *current, int *total)
{
    if (i < 0 || i >= 4) return;
    setStr(name, ACH[i][0]);
    setStr(icon, ACH[i][0]);
    setStr(description, ACH[i][1]);
    if (current) *current = achievementValue(i);
    if (total) *total = ACHTOTAL[i];
}
EX void CsToCpp_UCivCivilopedia_GetCount(int *r) { if (r) *r = NTECH + 22 + 9; }
EX void CsToCpp_UCivCivilopedia_GetEntry(int i, CppStr *name, CppStr *sprite)
{
    char b[32];
    if (i < NTECH) CsToCpp_UCivGameReport_GetItemInfo(2, i + 1, name, sprite);
    else if (i < NTECH + 22) CsToCpp_UCivGameReport_GetItemInfo(1, i - NTECH, name, sprite);
    else if (i < NTECH + 22 + 9)
    {
        snprintf(b, sizeof b, "Terrain_%d", i - NTECH - 22);
        setStr(name, TERR[i - NTECH - 22]);
        setStr(sprite, b);
    }
}

/* ---------------- new game (StartGameView) ----------------
 * SendMainMenuEvent(NewGame = 2, civ, difficulty, map size, players) takes the view's option indices. The core writes
 * the new game as the continue slot (11) and begins it from there as any loaded slot. Player i plays civ (civ + i) % 22,
 * players = 2 + index, the map seed follows the choices, and each player starts with a Settler and a Swordsman on
 * the land tile nearest its start (the middle of its share of the width, half-way down). */
static const char *DIFF[5] = { "Beginner", "Easy", "Normal", "Hard", "Expert" };
static const int MAPSIZE[3][2] = { { 32, 20 }, { 40, 24 }, { 56, 32 } };
static void landNear(int x0, int y0, int *x, int *y)
{
    *x = x0; *y = y0;
    for (int r = 0; r < G.W; ++r)
        for (int dy = -r; dy <= r; ++dy)
            for (int dx = -r; dx <= r; ++dx)
            {
                int t, tx = wrapX(x0 + dx), ty = y0 + dy;
                if ((abs(dx) == r || abs(dy) == r) && ty >= 0 && ty < G.H && (t = genTile(tx, ty)) >= 2 && t <= 7)
                {
                    *x = tx; *y = ty;
                    return;
                }
            }
}
static void newGame(int civ, int diff, int size, int players)
{
    char path[1200], tbuf[64];
    if (civ < 0 || civ >= 22 || diff < 0 || diff >= 5 || size < 0 || size >= 3 || players < 0 || players > NCIV - 2)
    {
        logf_(1, "NewGame: no such choice (%d,%d,%d,%d)", civ, diff, size, players);
        return;
    }
    players += 2;
    G.W = MAPSIZE[size][0]; G.H = MAPSIZE[size][1];
    G.seed = 1 + civ + 22 * (diff + 5 * (size + 3 * players));
    slotPath(path, sizeof path, 11);
    FILE *f = fopen(path, "w");
    if (!f) { logf_(1, "Cannot write %s", path); return; }
    time_t now = time(NULL);
    strftime(tbuf, sizeof tbuf, "%Y-%m-%d %H:%M", localtime(&now));
    fprintf(f, "saveTime=%s\ndifficulty=%s\nage=%s\nleaderName=%s Leader\ngameMode=%s\nciv=%d\nplayers=%d\nmap=%d,%d,%d\n",
            tbuf, DIFF[diff], ERA[0], CIVN[civ], MODE[0], civ, players, G.W, G.H, G.seed);
    for (int i = 0; i < players; ++i)
    {
        int x, y;
        landNear(i * G.W / players + G.W / (2 * players), G.H / 2, &x, &y);
        fprintf(f, "player%d=%d,0,0\nunit=%d,0,%d,%d,0,0\nunit=%d,9,%d,%d,0,0\n", i, (civ + i) % 22, i, x, y, i, x, y);
    }
    fclose(f);
    logf_(0, "NewGame: %s Leader, %s, map %dx%d, %d players", CIVN[civ], DIFF[diff], G.W, G.H, players);
    loadGame(11);
}

/* ---------------- exports: UCivGameUI ---------------- */
EX void CsToCpp_UCivGameUI_SetGameMapInfo(void *p, int mapMode, const char *mapID, int isEvent_)
{
    (void)p;
    S.mapMode = mapMode; S.isEvent = isEvent_;
    copyStr(S.mapID, sizeof S.mapID, mapID);
}
EX void CsToCpp_UCivGameUI_SetShowTutorial(void *p, int b) { (void)p; S.showTut = b; }
EX void CsToCpp_UCivGameUI_NeedShowTechPanel(void *p, int *r)
{
    (void)p;
    flushMain();
    if (r) *r = G.running && canResearch();
}
EX void CsToCpp_UCivGameUI_ShowFaceBookLoginIcon(void *p, int b) { (void)p; (void)b; }
EX void CsToCpp_UCivGameUI_CanDisplayContinueGameButton(void *p, int *r)
{
    (void)p;
    char path[1100];
    snprintf(path, sizeof path, "%s/CivGame11.txt", gPath);
    if (r) *r = access(path, F_OK) == 0;
}
EX void CsToCpp_UCivGameUI_SendTutorialEvent(void *p, int type)
{
    (void)p;
    flushMain();
    if (!G.running || !G.tutorial || type < 0 || type >= 64 || G.tutSeen[type]) return;
    G.tutSeen[type] = 1;
    if (dUI.ShowTutorial && oUI.id) dUI.ShowTutorial(oUI.id, type);
    if (dUI.ActiveTutorialWidget && oUI.id) dUI.ActiveTutorialWidget(oUI.id, type);
}
EX void CsToCpp_UCivGameUI_IsInTutorial(void *p, int *r) { (void)p; if (r) *r = G.running && G.tutorial; }
EX void CsToCpp_UCivGameUI_SendGameViewEvent(void *p, int e, int param)
{
    (void)p;
    if (e == 7) { endTurn(); return; }
    flushMain();
    if (!G.running) return;
    if (e == 2 || e == 4) { reportEvent(e); return; }
    if (e == 0)
    {
        int n = G.nu[0], from = G.active >= 0 && G.active < n ? G.active : (param ? -1 : n), dir = param ? 1 : -1;
        for (int s = 1; s <= n; ++s)
        {
            int i = ((from + dir * s) % n + n) % n;
            if (idle(&G.u[0][i]))
            {
                G.active = i;
                if (dUI.SelectUnitWithIndex && oUI.id) dUI.SelectUnitWithIndex(oUI.id, i);
                break;
            }
        }
        hudUnits();
    }
    else if (e == 6)
    {
        static int st[5];
        int others = 0, ncity;
        for (int c = 1; c < NCIV; ++c) others += seenCiv(c);
        humanPop(&ncity);
        st[0] = others; st[1] = ncity; st[2] = G.running;
        st[3] = G.done[7] + G.done[13] + G.done[18] + G.done[22];
        st[4] = G.space[0] + G.space[1] + G.space[2];
        if (dReport.SetInformationItemState) dReport.SetInformationItemState(arr(st, 5));
    }
}
EX void CsToCpp_UCivGameUI_SendMainMenuEvent(void *p, int e, int p1, int p2, int p3, int p4)
{
    (void)p;
    if (e == 0) loadGame(p1);
    else if (e == 2) newGame(p1, p2, p3, p4);
}
EX void CsToCpp_UCivGameUI_SendSettingEvent(void *p, int e, int param)
{
    (void)p;
    if (e == 0 && G.running && (isEvent() || param < 0)) saveSlot(isEvent() ? (param < 0 ? 0 : param) : 11);
    if (e == 3 && G.running) saveSlot(param);
}
EX void CsToCpp_UCivGameUI_SendCityCombatEvent(void *p, int cityIndex)
{
    (void)p;
    if (!G.running || cityIndex < 0 || cityIndex >= G.nc || !G.c[cityIndex].alive) return;
    City *c = &G.c[cityIndex];
    int best = -1, bd = 1 << 30;
    for (int i = 0; i < G.nu[0]; ++i)
    {
        Unit *u = &G.u[0][i];
        if (!u->alive) continue;
        int dx = abs(u->a.x - c->x), dy = abs(u->a.y - c->y);
        if (G.W - dx < dx) dx = G.W - dx;
        int d = dx > dy ? dx : dy;
        if (d < bd) { bd = d; best = i; }
    }
    if (best >= 0 && dUI.SelectUnitWithIndex && oUI.id) { G.active = best; dUI.SelectUnitWithIndex(oUI.id, best); }
}
EX void CsToCpp_UCivGameUI_ListItemPress(void *p, int listId, int value)
{
    (void)p;
    if (listId == 10 && G.running) chooseTech(value);
}

/* ---------------- exports: UCivCityControl, UCivGameReport ---------------- */
EX void CsToCpp_UCivCityControl_GetCityControlList(void *p, int start, int count)
{
    (void)p;
    static int items[NTECH], costs[NTECH];
    int n = 0, pos = 0;
    sendTechInfo();
    for (int t = 1; t <= NTECH; ++t)
    {
        if (G.done[t] || !G.running) continue;
        if (pos >= start && n < count)
        {
            items[n] = t;
            costs[n] = turnsFor(techCost(t) - (t == G.tech ? G.progress : 0));
            n++;
        }
        pos++;
    }
    memcpy(G.last, items, sizeof items);
    G.nlast = n;
    if (dCC.SetCityControlList && oCC.id) dCC.SetCityControlList(oCC.id, arr(items, n), arr(costs, n));
}
EX void CsToCpp_UCivCityControl_GetTileResInfo(void *p, int x, int y)
{
    (void)p;
    static int info[6];
    memset(info, 0, sizeof info);
    if (G.running && inMap(x, y))
    {
        for (int i = 0; i < 6; ++i) info[i] = TILEYIELD[G.type[T(x, y)]][i];
        for (int i = 0; i < G.nr; ++i)
            if (G.r[i].type >= 0 && G.r[i].x == x && G.r[i].y == y) { info[G.r[i].type == 0 ? 0 : G.r[i].type == 1 ? 1 : 5] += 2; if (G.r[i].type == 2) info[3]++; }
        City *c = cityAt(x, y);
        if (c) { info[2] += 1; info[4] += 1 + c->pop / 4; }
    }
    if (dCC.SetTileResInfo && oCC.id) dCC.SetTileResInfo(oCC.id, arr(info, 6));
}
EX void CsToCpp_UCivGameReport_GetItemInfo(int type, int index, CppStr *title, CppStr *icon)
{
    char t[96] = "", ic[32] = "";
    if (type == 2 && index >= 1 && index <= NTECH) { copyStr(t, sizeof t, techName(index)); snprintf(ic, sizeof ic, "Tech_%d", index); }
    else if ((type == 0 || type == 1) && index >= 0 && index < 22)
    {
        if (type == 0) snprintf(t, sizeof t, "%s Leader", CIVN[index]); else copyStr(t, sizeof t, CIVN[index]);
        snprintf(ic, sizeof ic, "%s_%d", type ? "Civ" : "Leader", index);
    }
    setStr(title, t);
    setStr(icon, ic);
}
EX void CsToCpp_UCivGameReport_GetBuildSpriteName(short i, CppStr *name)
{
    char b[32] = "";
    if (i >= 0) snprintf(b, sizeof b, "Build_%d", i);
    setStr(name, b);
}

/* ---------------- exports: UCivUnit ---------------- */
static Unit *orderUnit(void *p, int civ, int index)
{
    Unit *u = unitPtr(p);
    return u ? u : unitAt(civ, index);
}
EX void CsToCpp_UCivUnit_ShowMovePath(void *p, int civ, int index, int x, int y)
{
    flushMain();
    Unit *u = orderUnit(p, civ, index);
    if (u && G.running) showPath(u, x, y, 0);
}
EX void CsToCpp_UCivUnit_ShowCityCombatTarget(void *p, int civ, int index, int x, int y)
{
    Unit *u = orderUnit(p, civ, index);
    if (u && G.running) showPath(u, x, y, 1);
}
EX void CsToCpp_UCivUnit_SetDestination(void *p, int civ, int index, int x, int y)
{
    Unit *u = orderUnit(p, civ, index);
    if (!u || !G.running || u->pending || !inMap(wrapX(x), y)) return;
    setLine(u, wrapX(x), y);
    if (u->a.type == ICBM) u->order = u->n > 0 ? 4 : 0;
    else if (u->n == 0) u->order = isSettler(u->a.type) ? 3 : 0;
    else u->order = 1;
    if (u->a.bits & 3) { u->a.bits &= ~3; if (dUnit.UpdateAttributes && u->id) dUnit.UpdateAttributes(u->id, &u->a); }
    if (u->a.who == 0) hudUnits();
}
EX void CsToCpp_UCivUnit_SetCityCombatDestionation(void *p, int civ, int index, int x, int y)
{
    Unit *u = orderUnit(p, civ, index);
    if (!u || !G.running || u->pending || !cityAt(wrapX(x), y)) return;
    setLine(u, wrapX(x), y);
    u->order = 2;
    if (dCombat.SetPendingCombat) dCombat.SetPendingCombat(1);
    if (dUI.CombatMode && oUI.id) dUI.CombatMode(oUI.id, 1);
}
EX void CsToCpp_UCivUnit_SetActiveUnit(void *p, int index)
{
    (void)p;
    G.active = index;
    flushMain();
}
EX void CsToCpp_UCivUnit_UnitControlButton(void *p, int e, int civ, int index)
{
    Unit *u = orderUnit(p, civ, index);
    if (!u || !G.running) return;
    int gen = G.gen;
    clearOrder(u);
    if (e == 0 || e == 1)
    {
        u->a.bits ^= e == 0 ? 1 : 2;
        if (dUnit.UpdateAttributes && u->id) dUnit.UpdateAttributes(u->id, &u->a);
    }
    else if (e == 2)
    {
        u->moves = 0;
        if (dUnit.PlaySpecialAnimation && u->id) dUnit.PlaySpecialAnimation(u->id, 4, 0);
        if (gen != G.gen) return;
    }
    else if (e == 3) u->moves = 0;
    else if (e == 4)
    {
        u->alive = 0;
        if (dUnit.OnCppDestroy && u->id) dUnit.OnCppDestroy(u->id);
        fogUpdate(1);
    }
    if (u->a.who == 0) hudUnits();
}
EX void CsToCpp_UCivUnit_MoveEnd(void *p, int x, int y)
{
    Unit *u = unitPtr(p);
    if (!u || !u->pending) return;
    u->tx = wrapX(x); u->ty = y;
    finishMove(u);
}

/* ---------------- exports: UCivNetwork ---------------- */
EX void CsToCpp_UCivNetwork_UpdateFriendIDList(void *p, int type)
{
    (void)p; (void)type;
    char b[1024];
    if (!cfg("friends", b, sizeof b) || !dNet.AddFriendIDList || !oNet.id) return;
    for (char *s = strtok(b, ","); s; s = strtok(NULL, ","))
    {
        char *c = strchr(s, ':');
        if (c) *c = 0;
        if (*s) dNet.AddFriendIDList(oNet.id, s);
    }
}
EX void CsToCpp_UCivNetwork_GetFriendAliasFromID(void *p, CppStr *r, int type, const char *id)
{
    (void)p; (void)type;
    char b[1024], *alias = "";
    if (id && cfg("friends", b, sizeof b))
        for (char *s = strtok(b, ","); s; s = strtok(NULL, ","))
        {
            char *c = strchr(s, ':');
            if (c) { *c = 0; if (!strcmp(s, id)) { alias = c + 1; break; } }
        }
    setStr(r, alias);
}
/* The C# declares these two and never calls them: they keep nothing. */
EX void CsToCpp_UCivNetwork_SetLoadAchiVDict(void *p, const char *ids, int steps) { (void)p; (void)ids; (void)steps; }
EX void CsToCpp_UCivNetwork_SyscAchievements(void *p) { (void)p; }

/* ---------------- exports: other classes ---------------- */
EX void CsToCpp_UCivObjective_GetTurnsText(void *p, CppStr *r, int turns)
{
    (void)p;
    char b[64];
    turnsText(b, sizeof b, turns);
    setStr(r, b);
}
EX void CsToCpp_UCivLocalyticsAgent_TagEvent(void *p, const char *name)
{
    (void)p;
    if (!name) name = "";
    int i = 0;
    while (i < S.ntag && strcmp(S.tag[i], name)) ++i;
    if (i == S.ntag && S.ntag < 32) copyStr(S.tag[S.ntag++], 64, name);
    int n = i < 32 ? ++S.tagN[i] : 0;
    logf_(0, "Localytics: %s (count %d)", name, n);
}
EX void CsToCpp_UCivAdvisorMenu_SendAdvisorMenuEvent(void *p, int index)
{
    (void)p;
    G.advice = 0;
    if (index >= 0 && index < G.nlast && G.running) chooseTech(G.last[index]);
}

/* ---------------- city production, carrying and combat ----------------
 * A city builds the cheapest unit with an attack its civ's era allows (lowest type on ties): production grows by its
 * population each turn and the unit is made on the city tile when it reaches the cost. Food grows by 2 a turn; at
 * 10 x population the city grows. The banner hears both each turn, and whether its city can attack now: a human
 * city holding a human unit with an attack and moves left.
 * A land unit that ends a move on a tile with its civ's transport boards it (carry = the transport's index) and
 * leaves it on moving off; the transport's cargo moves with it (SetPos). A unit with an attack ordered onto a tile with
 * another civ's unit (for a city attack, the city's tile) fights the first such unit: the attacker wins when
 * 2 x attack + veteran >= 2 x defense + veteran. A unit with no attack stops before such a tile.
 * The combat display asks for each hit's damage (CauseDamage: the hit kills when its side wins); when it is done the
 * loser is destroyed and the winner's elite rises, up to 2 (veteran), which plays its promotion. */
static int cityBuild(const City *c)
{
    int best = -1;
    for (int t = 0; t < NTYPE; ++t)
        if (UT[t][0] && UT[t][3] && UT[t][4] <= G.era[c->civ] && (best < 0 || UT[t][3] < UT[best][3])) best = t;
    return best;
}
static int canAttackFrom(const City *c)
{
    for (int i = 0; i < G.nu[0] && c->civ == 0; ++i)
    {
        const Unit *u = &G.u[0][i];
        if (u->alive && u->a.x == c->x && u->a.y == c->y && UT[u->a.type][0] && u->moves > 0) return 1;
    }
    return 0;
}
static void cityProgress(const City *c)
{
    int t = cityBuild(c);
    if (dCity.UpdateCityProgress && c->id)
        dCity.UpdateCityProgress(c->id, c->prod, UT[t][3], c->pop, c->food, 10 * c->pop, 2, canAttackFrom(c));
}
static void citiesTurn(void)
{
    for (int i = 0; i < G.nc; ++i)
    {
        City *c = &G.c[i];
        if (!c->alive) continue;
        int t = cityBuild(c);
        c->food += 2;
        if (c->food >= 10 * c->pop)
        {
            c->food = 0;
            c->pop++;
            if (dCity.UpdateCityInfo && c->id) dCity.UpdateCityInfo(c->id, i, c->pop);
        }
        c->prod += c->pop;
        if (c->prod >= UT[t][3] && G.nu[c->civ] < MAXU)
        {
            Unit *u = &G.u[c->civ][G.nu[c->civ]];
            c->prod -= UT[t][3];
            memset(u, 0, sizeof *u);
            u->alive = 1;
            u->a.type = t; u->a.who = c->civ; u->a.index = G.nu[c->civ]++; u->a.x = c->x; u->a.y = c->y; u->a.carry = -1;
            u->moves = UT[t][2];
            logf_(0, "City %d of civ %d built unit %d (type %d)", i, c->civ, u->a.index, t);
            if (dG.OnCreateUnit) dG.OnCreateUnit(u, &u->a, 0);
        }
        cityProgress(c);
    }
}
static int savedIndex(int civ, int index)
{
    int n = 0;
    if (index < 0) return -1;
    for (int i = 0; i < index && i < G.nu[civ]; ++i) n += G.u[civ][i].alive;
    return n;
}
static void carryAfterMove(Unit *u)
{
    int carry = -1;
    if (u->a.type >= 26)                        /* not a land unit: its cargo, if any, moves with it */
    {
        for (int i = 0; i < G.nu[u->a.who]; ++i)
        {
            Unit *o = &G.u[u->a.who][i];
            if (!o->alive || o->a.carry != u->a.index) continue;
            o->a.x = u->a.x; o->a.y = u->a.y;
            if (dUnit.SetPos && o->id) dUnit.SetPos(o->id, o->a.x, o->a.y);
        }
        return;
    }
    for (int i = 0; i < G.nu[u->a.who] && carry < 0; ++i)
    {
        const Unit *t = &G.u[u->a.who][i];
        if (t->alive && isTransport(t->a.type) && t->a.x == u->a.x && t->a.y == u->a.y) carry = i;
    }
    if (carry == u->a.carry) return;
    u->a.carry = carry;
    if (dUnit.UpdateAttributes && u->id) dUnit.UpdateAttributes(u->id, &u->a);
}

static struct { Unit *u[2]; int winner; } K;     /* the combat being shown */
static int attack(Unit *a, int x, int y)
{
    Unit *d = anyUnitAt(x, y, a->a.who);
    if (!d || !UT[a->a.type][0]) return 0;
    int gen = G.gen;
    clearOrder(a);
    a->moves = 0;
    K.u[0] = a; K.u[1] = d;
    K.winner = 2 * UT[a->a.type][0] + (a->a.elite == 2) >= 2 * UT[d->a.type][1] + (d->a.elite == 2) ? 0 : 1;
    logf_(0, "Combat: unit %d of civ %d attacks unit %d of civ %d at (%d,%d)", a->a.index, a->a.who, d->a.index, d->a.who, x, y);
    if (dCombat.SetPendingCombat) dCombat.SetPendingCombat(1);
    if (dUI.CombatMode && oUI.id) dUI.CombatMode(oUI.id, 1);
    if (dCombat.ShowCombat) dCombat.ShowCombat(&a->a, &d->a, a->gender, d->gender);
    if (gen != G.gen) return 1;
    Unit *w = K.u[K.winner], *l = K.u[1 - K.winner];
    K.u[0] = K.u[1] = NULL;
    logf_(0, "Combat won by unit %d of civ %d", w->a.index, w->a.who);
    l->alive = 0;
    if (dUnit.OnCppDestroy && l->id) dUnit.OnCppDestroy(l->id);
    if (l->a.who == 0 && G.active == l->a.index) G.active = -1;
    if (dCombat.SetPendingCombat) dCombat.SetPendingCombat(0);
    if (dUI.CombatMode && oUI.id) dUI.CombatMode(oUI.id, 0);
    fogUpdate(1);
    hudUnits();
    if (w->a.elite >= 2) return 1;
    w->a.elite++;
    if (dUnit.UpdateAttributes && w->id) dUnit.UpdateAttributes(w->id, &w->a);
    if (w->a.elite == 2 && dUnit.PlaySpecialAnimation && w->id) dUnit.PlaySpecialAnimation(w->id, 1, 1);
    return 1;
}
EX void CsToCpp_UCivCombatDisplay_CauseDamage(int side, int *killed)
{
    int k = !K.u[0] || side == K.winner;
    logf_(0, "Combat damage by side %d: %s", side, k ? "killed" : "survived");
    if (killed) *killed = k;
}
