/*
 * Stand-in for the game's iOS native plug-ins, which Unity links into the app and the C# code reaches
 * with DllImport("__Internal") (not rebuilt: small working replacement). Built as lib__Internal.so
 * beside the program, so those imports find it:
 *   GetUserInfo      device strings: this machine's name and a device profile of iOS 7.0
 *   ZenmetorAnalytic the analytics session: events are counted and written to the log, not sent
 *   Geolocation      the locator: no location service here, so its callback is never called
 *   FlurryAds        the video ad network: no ad is ever available, so nothing is shown
 *   StorageManager   the keychain: keys kept in memory; files written as asked
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/utsname.h>

/* ---- GetUserInfo ---- */

static char s_machine[160];

static const char *machine_name(void)
{
	struct utsname u;
	if (s_machine[0] == 0 && uname(&u) == 0)
		snprintf(s_machine, sizeof s_machine, "%s %s", u.sysname, u.machine);
	return s_machine;
}

const char *UNativeMacaddress(void) { return "00:00:00:00:00:00"; }
const char *UNativeGetUDID(void) { return machine_name(); }
const char *UNativeGetOpenUDID(void) { return machine_name(); }
const char *UNativeGetSecureUDID(void) { return machine_name(); }
const char *UNativeGetCurrentVersionString(void) { return "1.0.0"; }
const char *UNativeGetCurrentBuildString(void) { return "1"; }
/* The device profile: the lowest iOS on which the game turns on all of its plug-ins. */
const char *UNativeGetIOSVersionString(void) { return "7.0"; }
const char *UNativeGetCurrentPlatformName(void) { return machine_name(); }

/* ---- ZenmetorAnalytic ---- */

static int s_analyticsSession;
static int s_analyticsEvents;
static int s_heartbeat;

void ZenmetorAnalytic_startSession(int region, const char *accountId, const char *identityPoolId, const char *unauthRoleArn,
	const char *authRoleArn, int enableDebugLog, const char *streamName, const char *appName, const char *environment)
{
	s_analyticsSession = 1;
	fprintf(stderr, "[ZenmetorAnalytic] session: stream %s, app %s, environment %s\n",
		streamName ? streamName : "", appName ? appName : "", environment ? environment : "");
}

void ZenmetorAnalytic_trackRevenue(int val)
{
	fprintf(stderr, "[ZenmetorAnalytic] revenue %d\n", val);
}

void ZenmetorAnalytic_logEvent(const char *name, const char *st1, const char *st2, const char *st3, int level, int val,
	char *stringKeys, char *stringValues, unsigned int stringPairsCount, char *numKeys, const double *values, unsigned int numPairsCount)
{
	if (!s_analyticsSession)
		return;
	s_analyticsEvents++;
	fprintf(stderr, "[ZenmetorAnalytic] event %s %s/%s/%s l=%d v=%d\n", name ? name : "", st1 ? st1 : "", st2 ? st2 : "", st3 ? st3 : "", level, val);
}

/* The user id of the session: empty until a session has started. */
const char *ZenmetorAnalytic_getUserID(void) { return s_analyticsSession ? machine_name() : ""; }

void ZenmetorAnalytic_setHeartbeatPeriod(int seconds) { s_heartbeat = seconds; }

/* ---- Geolocation ---- */

typedef void (*GeolocationCallback)(int instanceId, int result, const char *data);
static GeolocationCallback s_geoCallback;

void ZenmetorGeolocationSetCallback(GeolocationCallback callback) { s_geoCallback = callback; }
void ZenmetorGeolocationInit(const char *url, int instanceId) { }
void ZenmetorGeolocationStart(int instanceId) { }

/* ---- FlurryAds ---- */

typedef void (*VoidCallback)(void);

void FlurryAds_initialize(const char *apiKey, const char *adSpaceName) { }
int FlurryAds_isAvailable(void) { return 0; }
int FlurryAds_setUserID(const char *userId) { return 1; }
void FlurryAds_show(void) { }
void FlurryAds_fetchAd(void) { }
void FlurryAds_setCallbacks(VoidCallback opened, VoidCallback closed, VoidCallback reward) { }

/* ---- StorageManager ---- */

struct entry
{
	char *key;
	char *data;
	struct entry *next;
};

static struct entry *s_keychain;

static struct entry *find_entry(const char *key)
{
	struct entry *e;
	for (e = s_keychain; e; e = e->next)
		if (strcmp(e->key, key) == 0)
			return e;
	return NULL;
}

/* The caller reads the text and keeps no pointer; the entry owns it until it changes. */
const char *GetSafeDataForKey(const char *key)
{
	struct entry *e = key ? find_entry(key) : NULL;
	return e ? e->data : NULL;
}

int SetSafeDataForKey(const char *key, const char *data)
{
	struct entry *e;
	if (!key || !data)
		return 0;
	e = find_entry(key);
	if (!e)
	{
		e = calloc(1, sizeof *e);
		e->key = strdup(key);
		e->next = s_keychain;
		s_keychain = e;
	}
	free(e->data);
	e->data = strdup(data);
	return 1;
}

void DeleteSafeDataForKey(const char *key)
{
	struct entry **p;
	for (p = &s_keychain; key && *p; p = &(*p)->next)
	{
		if (strcmp((*p)->key, key) == 0)
		{
			struct entry *e = *p;
			*p = e->next;
			free(e->key);
			free(e->data);
			free(e);
			return;
		}
	}
}

/* Writes size bytes to the file; returns the number written, -1 when it can't be opened. */
int WriteDataToFile(const char *path, const void *data, int size)
{
	FILE *f = path ? fopen(path, "wb") : NULL;
	size_t written;
	if (!f)
		return -1;
	written = fwrite(data, 1, (size_t)size, f);
	fclose(f);
	return (int)written;
}
