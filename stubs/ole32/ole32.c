/*
 * Stand-in for the COM activation calls of Windows' ole32.dll (CLSIDFromProgID, CoGetClassObject,
 * CoCreateInstance) for in-process servers written in managed code and run under Mono. Built as
 * libole32.so and mapped by <dllmap> in each calling assembly's .config.
 *
 * The class registry is every "*.comreg" file beside libole32.so, one class a line:
 *     ProgID {CLSID} AssemblyName Namespace.ServerType
 * As with an in-process server's DllGetClassObject, the class object comes from the server:
 * the public static method ServerType.GetClassObject(Guid clsid) returns the IUnknown of the
 * managed class factory (Marshal.GetIUnknownForObject), called through Mono's embedding API.
 *
 * Everything a server hands to a client through this route (the class factory and the objects
 * its CreateInstance and CreateInstanceLic make) is handed over behind a native proxy: one COM
 * object with its own identity and reference count whose interface methods forward slot by slot
 * to the server's interfaces. Mono would turn the server's own COM-callable wrapper back into the
 * bare managed object; behind the proxy the client gets a runtime-callable wrapper, as it does
 * for a native server, and Marshal.ReleaseComObject works on it.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <glob.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct IUnk { void **vtbl; } IUnk;
typedef HRESULT (*QIFn)(IUnk *, const GUID *, void **);
typedef uint32_t (*RefFn)(IUnk *);

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define CLASS_E_NOAGGREGATION ((HRESULT)0x80040110)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define CO_E_CLASSSTRING ((HRESULT)0x800401F3)

static const GUID IID_IUnknown = {0x00000000, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IClassFactory = {0x00000001, 0, 0, {0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IClassFactory2 = {0xB196B28F, 0xBAB4, 0x101A, {0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07}};

/* ---- forwarding proxies ---- */

/* Thunks for vtable slots 3..NSLOTS-1, 16 bytes apart: each replaces the proxy (first argument)
   by the server interface it stands for and jumps to the same slot of that interface. */
#define NSLOTS 64
#define THUNK_SLOTS ".irp n,3,4,5,6,7,8,9,10,11,12,13,14,15,16,17,18,19,20,21,22,23,24,25,26,27,28,29,30," \
	"31,32,33,34,35,36,37,38,39,40,41,42,43,44,45,46,47,48,49,50,51,52,53,54,55,56,57,58,59,60,61,62,63\n"
#if defined(__aarch64__)
__asm__(".text\n.balign 16\n.globl ole32_thunks\n.hidden ole32_thunks\nole32_thunks:\n" THUNK_SLOTS
	".balign 16\n ldr x0, [x0, #8]\n ldr x16, [x0]\n ldr x16, [x16, #(\\n*8)]\n br x16\n.endr\n");
#elif defined(__x86_64__)
__asm__(".text\n.balign 16\n.globl ole32_thunks\n.hidden ole32_thunks\nole32_thunks:\n" THUNK_SLOTS
	".balign 16\n mov 8(%rdi), %rdi\n mov (%rdi), %rax\n jmp *(\\n*8)(%rax)\n.endr\n");
#else
#error "ole32 stand-in: no forwarding thunks for this architecture"
#endif
extern char ole32_thunks[];

typedef struct Obj Obj;
/* one proxy interface: vtbl and inner must stay the first two fields (the thunks read inner) */
typedef struct Proxy { void **vtbl; IUnk *inner; Obj *obj; struct Proxy *next; } Proxy;
/* one proxied object: its reference count and its interfaces, one proxy per server interface */
struct Obj { int refs; Proxy *proxies; pthread_mutex_t lock; };

static void *proxy_vtbl[NSLOTS];
static void *factory_vtbl[NSLOTS];
static pthread_once_t vtbl_once = PTHREAD_ONCE_INIT;

static int guid_eq(const GUID *a, const GUID *b) { return !memcmp(a, b, sizeof(GUID)); }

/* The proxy of obj for the server interface inner, made on first use; takes over one reference
   on inner and adds one to obj. */
static Proxy *proxy_for(Obj *obj, IUnk *inner, const GUID *iid)
{
	Proxy *p;
	pthread_mutex_lock(&obj->lock);
	for (p = obj->proxies; p && p->inner != inner; p = p->next)
		;
	if (p)
		((RefFn)inner->vtbl[2])(inner);
	else {
		p = malloc(sizeof(Proxy));
		p->vtbl = guid_eq(iid, &IID_IClassFactory) || guid_eq(iid, &IID_IClassFactory2) ? factory_vtbl : proxy_vtbl;
		p->inner = inner;
		p->obj = obj;
		p->next = obj->proxies;
		obj->proxies = p;
	}
	obj->refs++;
	pthread_mutex_unlock(&obj->lock);
	return p;
}

static HRESULT proxy_qi(Proxy *p, const GUID *iid, void **ppv)
{
	IUnk *q = NULL;
	HRESULT hr;
	if (!ppv)
		return E_POINTER;
	*ppv = NULL;
	hr = ((QIFn)p->inner->vtbl[0])(p->inner, iid, (void **)&q);
	if (hr < 0)
		return hr;
	*ppv = proxy_for(p->obj, q, iid);
	return S_OK;
}

static uint32_t proxy_addref(Proxy *p)
{
	int n;
	pthread_mutex_lock(&p->obj->lock);
	n = ++p->obj->refs;
	pthread_mutex_unlock(&p->obj->lock);
	return n;
}

static uint32_t proxy_release(Proxy *p)
{
	Obj *obj = p->obj;
	Proxy *next;
	int n;
	pthread_mutex_lock(&obj->lock);
	n = --obj->refs;
	pthread_mutex_unlock(&obj->lock);
	if (n == 0) {
		for (p = obj->proxies; p; p = next) {
			next = p->next;
			((RefFn)p->inner->vtbl[2])(p->inner);
			free(p);
		}
		pthread_mutex_destroy(&obj->lock);
		free(obj);
	}
	return n;
}

/* Puts a server object behind a new proxy and answers its interface iid; takes over the
   reference held on inner. */
static HRESULT wrap(IUnk *inner, const GUID *iid, void **ppv)
{
	Obj *obj = calloc(1, sizeof(Obj));
	Proxy *p;
	HRESULT hr;
	pthread_mutex_init(&obj->lock, NULL);
	p = proxy_for(obj, inner, &IID_IUnknown);
	hr = proxy_qi(p, iid, ppv);
	proxy_release(p);
	return hr;
}

/* IClassFactory::CreateInstance (slot 3) and IClassFactory2::CreateInstanceLic (slot 7) put
   the object they make behind a proxy too. */
typedef HRESULT (*CreateFn)(IUnk *, IUnk *, const GUID *, void **);
typedef HRESULT (*CreateLicFn)(IUnk *, IUnk *, IUnk *, const GUID *, void *, void **);

static HRESULT factory_create(Proxy *p, IUnk *outer, const GUID *iid, void **ppv)
{
	IUnk *made = NULL;
	HRESULT hr;
	if (!ppv)
		return E_POINTER;
	*ppv = NULL;
	if (outer)
		return CLASS_E_NOAGGREGATION;
	hr = ((CreateFn)p->inner->vtbl[3])(p->inner, NULL, iid, (void **)&made);
	if (hr < 0 || !made)
		return hr < 0 ? hr : E_NOINTERFACE;
	return wrap(made, iid, ppv);
}

static HRESULT factory_create_lic(Proxy *p, IUnk *outer, IUnk *reserved, const GUID *iid, void *key, void **ppv)
{
	IUnk *made = NULL;
	HRESULT hr;
	if (!ppv)
		return E_POINTER;
	*ppv = NULL;
	if (outer)
		return CLASS_E_NOAGGREGATION;
	hr = ((CreateLicFn)p->inner->vtbl[7])(p->inner, NULL, reserved, iid, key, (void **)&made);
	if (hr < 0 || !made)
		return hr < 0 ? hr : E_NOINTERFACE;
	return wrap(made, iid, ppv);
}

static void init_vtbls(void)
{
	int i;
	for (i = 3; i < NSLOTS; i++)
		proxy_vtbl[i] = factory_vtbl[i] = ole32_thunks + 16 * (i - 3);
	proxy_vtbl[0] = factory_vtbl[0] = (void *)proxy_qi;
	proxy_vtbl[1] = factory_vtbl[1] = (void *)proxy_addref;
	proxy_vtbl[2] = factory_vtbl[2] = (void *)proxy_release;
	factory_vtbl[3] = (void *)factory_create;
	factory_vtbl[7] = (void *)factory_create_lic;
}

/* ---- class registry ---- */

typedef struct Class { char *progid; GUID clsid; char *assembly; char *type; struct Class *next; } Class;
static Class *classes;
static char folder[4096];
static pthread_once_t registry_once = PTHREAD_ONCE_INIT;

static int parse_guid(const char *s, GUID *g)
{
	unsigned int d[11];
	int i;
	if (sscanf(s, "{%8x-%4x-%4x-%2x%2x-%2x%2x%2x%2x%2x%2x}", &d[0], &d[1], &d[2], &d[3], &d[4],
		   &d[5], &d[6], &d[7], &d[8], &d[9], &d[10]) != 11)
		return 0;
	g->d1 = d[0];
	g->d2 = d[1];
	g->d3 = d[2];
	for (i = 0; i < 8; i++)
		g->d4[i] = d[3 + i];
	return 1;
}

static void read_registry(void)
{
	Dl_info info;
	glob_t files;
	char pattern[4200], line[1024], progid[256], clsid[64], assembly[256], type[512];
	size_t i;
	char *slash;

	pthread_once(&vtbl_once, init_vtbls);
	if (!dladdr((void *)read_registry, &info) || !info.dli_fname)
		return;
	snprintf(folder, sizeof(folder), "%s", info.dli_fname);
	slash = strrchr(folder, '/');
	if (slash)
		*slash = 0;
	else
		strcpy(folder, ".");
	snprintf(pattern, sizeof(pattern), "%s/*.comreg", folder);
	if (glob(pattern, 0, NULL, &files) != 0)
		return;
	for (i = 0; i < files.gl_pathc; i++) {
		FILE *f = fopen(files.gl_pathv[i], "r");
		if (!f)
			continue;
		while (fgets(line, sizeof(line), f)) {
			Class *c;
			GUID g;
			if (line[0] == '#' || sscanf(line, "%255s %63s %255s %511s", progid, clsid, assembly, type) != 4 || !parse_guid(clsid, &g))
				continue;
			c = malloc(sizeof(Class));
			c->progid = strdup(progid);
			c->clsid = g;
			c->assembly = strdup(assembly);
			c->type = strdup(type);
			c->next = classes;
			classes = c;
		}
		fclose(f);
	}
	globfree(&files);
}

static int progid_eq(const uint16_t *w, const char *s)
{
	while (*s && *w == (unsigned char)*s) {
		w++;
		s++;
	}
	return *w == 0 && *s == 0;
}

/* ProgIDs arrive as UTF-16 (the DllImport marshals them as LPWStr). */
HRESULT CLSIDFromProgID(const uint16_t *progid, GUID *clsid)
{
	Class *c;
	pthread_once(&registry_once, read_registry);
	if (!progid || !clsid)
		return E_POINTER;
	for (c = classes; c; c = c->next)
		if (progid_eq(progid, c->progid)) {
			*clsid = c->clsid;
			return S_OK;
		}
	memset(clsid, 0, sizeof(GUID));
	return CO_E_CLASSSTRING;
}

/* Asks the managed server for its class object and hands it on behind a proxy. */
static HRESULT get_class_object(const GUID *clsid, const GUID *iid, void **ppv)
{
	void *(*domain_get)(void) = dlsym(RTLD_DEFAULT, "mono_domain_get");
	void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
	void *(*assembly_open)(void *, const char *) = dlsym(RTLD_DEFAULT, "mono_domain_assembly_open");
	void *(*assembly_image)(void *) = dlsym(RTLD_DEFAULT, "mono_assembly_get_image");
	void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
	void *(*method_from_name)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
	void *(*invoke)(void *, void *, void **, void **) = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
	void *(*unbox)(void *) = dlsym(RTLD_DEFAULT, "mono_object_unbox");
	char ns[512], path[4400], *name;
	void *image, *klass, *method, *result, *exc = NULL, *args[1];
	IUnk *unk;
	Class *c;

	pthread_once(&registry_once, read_registry);
	if (!ppv)
		return E_POINTER;
	*ppv = NULL;
	for (c = classes; c && !guid_eq(&c->clsid, clsid); c = c->next)
		;
	if (!c || !domain_get || !image_loaded || !assembly_open || !assembly_image || !class_from_name ||
	    !method_from_name || !invoke || !unbox)
		return REGDB_E_CLASSNOTREG;

	image = image_loaded(c->assembly);
	if (!image) {
		void *assembly;
		snprintf(path, sizeof(path), "%s/%s.dll", folder, c->assembly);
		assembly = assembly_open(domain_get(), path);
		image = assembly ? assembly_image(assembly) : NULL;
	}
	snprintf(ns, sizeof(ns), "%s", c->type);
	name = strrchr(ns, '.');
	if (name)
		*name++ = 0;
	klass = image ? class_from_name(image, name ? ns : "", name ? name : ns) : NULL;
	method = klass ? method_from_name(klass, "GetClassObject", 1) : NULL;
	if (!method)
		return REGDB_E_CLASSNOTREG;
	args[0] = (void *)clsid;
	result = invoke(method, NULL, args, &exc);
	if (exc || !result)
		return REGDB_E_CLASSNOTREG;
	unk = *(IUnk **)unbox(result);
	if (!unk)
		return REGDB_E_CLASSNOTREG;
	return wrap(unk, iid, ppv);
}

/*
 * Declared by its callers with PreserveSig = false and the interface as return value. Mono does
 * not rewrite such a P/Invoke into the HRESULT form: it passes the four declared arguments and
 * takes the returned pointer as the interface. So this hands back the class object, or NULL on
 * failure.
 */
void *CoGetClassObject(const GUID *clsid, uint32_t context, int32_t server_info, const GUID *iid)
{
	void *p = NULL;
	(void)context;
	(void)server_info;
	if (!clsid || !iid)
		return NULL;
	get_class_object(clsid, iid, &p);
	return p;
}

HRESULT CoCreateInstance(const GUID *clsid, IUnk *outer, uint32_t context, const GUID *iid, void **ppv)
{
	Proxy *factory = NULL;
	HRESULT hr;
	(void)context;
	if (!ppv)
		return E_POINTER;
	*ppv = NULL;
	hr = get_class_object(clsid, &IID_IClassFactory2, (void **)&factory);
	if (hr < 0)
		return hr;
	hr = factory_create(factory, outer, iid, ppv);
	proxy_release(factory);
	return hr;
}
