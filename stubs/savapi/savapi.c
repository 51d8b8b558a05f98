/*
 * Stand-in for the native scanning engine savapi.dll, which these machines lack. It exports just
 * what Dalrotia.SavapiNET's NativeMethods declares and keeps the engine's state: initialized,
 * cloud, on-access with its instances, the log callback and level, and the scanner instances. It
 * scans nothing and ignores the key file. Strings come as UTF-16, as on Windows; `\` in paths is
 * read as `/`.
 */
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include "utf16.h"

enum status { SUCCESS, UNKNOWN, ALREADY_INITIALIZED, NOT_INITIALIZED, INVALID_PARAMETER, PATH_NOT_FOUND };
enum level { LEVEL_INFO, LEVEL_WARNING };

#define OPTION_MALWARE_NAMES_FILE 1
#define MAX_PATH_BYTES 4096
#define MAX_INSTANCES 64

typedef void (*log_callback)(int level, const uint16_t *message, void *user_data);
typedef int (*instance_callback)(void *instance);

struct init_properties {
  uint32_t program_type, api_major, api_minor;
  const uint16_t *engine_dir, *vdf_dir, *key_file;
};
struct version { uint32_t major, minor, build_major, build_minor; };
struct oa_init_data { uint32_t scm_pending_time, threads_number; };
struct apc_init_data {
  int scan_mode;
  const uint16_t *library_path, *certificate_path;
  uint32_t blackout_retries, blackout_timeout;
};
struct instance { int on_access; };

static int initialized, apc_initialized, oa_initialized, oa_scanning;
static uint32_t oa_threads;
static char engine_dir[MAX_PATH_BYTES], vdf_dir[MAX_PATH_BYTES], malware_names_file[MAX_PATH_BYTES];
static log_callback logger;
static int log_level = LEVEL_WARNING;
static void *log_user_data;
static struct instance *instances[MAX_INSTANCES];
static instance_callback oa_uninit_callback;

/* UTF-8 to UTF-16; returns the number of UTF-16 units the whole text needs, writing at most size - 1. */
static size_t to_utf16(const char *text, uint16_t *out, size_t size) {
  const unsigned char *s = (const unsigned char *)text;
  size_t n = 0;
  while (*s) {
    uint32_t c = *s++;
    if (c >= 0xF0) { c = (c & 0x07) << 18 | (s[0] & 0x3F) << 12 | (s[1] & 0x3F) << 6 | (s[2] & 0x3F); s += 3; }
    else if (c >= 0xE0) { c = (c & 0x0F) << 12 | (s[0] & 0x3F) << 6 | (s[1] & 0x3F); s += 2; }
    else if (c >= 0xC0) { c = (c & 0x1F) << 6 | (s[0] & 0x3F); s += 1; }
    if (c >= 0x10000) {
      if (n + 2 < size) { out[n] = 0xD800 + ((c - 0x10000) >> 10); out[n + 1] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
      n += 2;
    } else {
      if (n + 1 < size) out[n] = (uint16_t)c;
      n++;
    }
  }
  if (size) out[n < size ? n : size - 1] = 0;
  return n;
}

static void log_message(int level, const char *format, ...) {
  char text[2 * MAX_PATH_BYTES];
  uint16_t message[2 * MAX_PATH_BYTES];
  va_list args;
  if (!logger || level < log_level) return;
  va_start(args, format);
  vsnprintf(text, sizeof text, format, args);
  va_end(args);
  to_utf16(text, message, sizeof message / sizeof *message);
  logger(level, message, log_user_data);
}

static int is_directory(const uint16_t *path, char *out) {
  struct stat info;
  if (!path) return 0;
  to_utf8(path, out, MAX_PATH_BYTES);
  return stat(out, &info) == 0 && S_ISDIR(info.st_mode);
}

static int load_directories(const struct init_properties *properties) {
  char engine[MAX_PATH_BYTES], vdf[MAX_PATH_BYTES];
  if (!properties) return INVALID_PARAMETER;
  if (!is_directory(properties->engine_dir, engine) || !is_directory(properties->vdf_dir, vdf)) {
    log_message(LEVEL_WARNING, "engine or VDF directory not found: %s, %s", engine, vdf);
    return PATH_NOT_FOUND;
  }
  strcpy(engine_dir, engine);
  strcpy(vdf_dir, vdf);
  return SUCCESS;
}

static struct instance *new_instance(int on_access) {
  for (int i = 0; i < MAX_INSTANCES; i++)
    if (!instances[i]) {
      instances[i] = calloc(1, sizeof **instances);
      instances[i]->on_access = on_access;
      return instances[i];
    }
  return NULL;
}

static int find_instance(void *instance) {
  for (int i = 0; instance && i < MAX_INSTANCES; i++)
    if (instances[i] == instance) return i;
  return -1;
}

int SAVAPI_set_log_callback(log_callback callback, int level, uint32_t user_data) {
  if (level != LEVEL_INFO && level != LEVEL_WARNING) return INVALID_PARAMETER;
  logger = callback;
  log_level = level;
  log_user_data = (void *)(uintptr_t)user_data;
  return SUCCESS;
}

int SAVAPI_initialize(const struct init_properties *properties) {
  int status;
  if (initialized) return ALREADY_INITIALIZED;
  if ((status = load_directories(properties)) != SUCCESS) return status;
  initialized = 1;
  log_message(LEVEL_INFO, "engine initialized from %s, VDF from %s", engine_dir, vdf_dir);
  return SUCCESS;
}

int SAVAPI_reload_engine_ex(const struct init_properties *properties) {
  int status;
  if (!initialized) return NOT_INITIALIZED;
  if ((status = load_directories(properties)) != SUCCESS) return status;
  log_message(LEVEL_INFO, "engine reloaded from %s", engine_dir);
  return SUCCESS;
}

int SAVAPI_get_version(struct version *version) {
  if (!version) return INVALID_PARAMETER;
  version->major = 1;
  version->minor = 0;
  version->build_major = 3;
  version->build_minor = 7;
  return SUCCESS;
}

int SAVAPI_APC_initialize(const struct apc_init_data *data) {
  if (!initialized) return NOT_INITIALIZED;
  if (!data) return INVALID_PARAMETER;
  if (apc_initialized) return ALREADY_INITIALIZED;
  apc_initialized = 1;
  log_message(LEVEL_INFO, "protection cloud initialized, %u retries", data->blackout_retries);
  return SUCCESS;
}

int SAVAPI_APC_uninitialize(void) {
  if (!apc_initialized) return NOT_INITIALIZED;
  apc_initialized = 0;
  log_message(LEVEL_INFO, "protection cloud uninitialized");
  return SUCCESS;
}

int SAVAPI_OA_initialize(const struct oa_init_data *data) {
  if (!initialized) return NOT_INITIALIZED;
  if (!data || data->threads_number == 0) return INVALID_PARAMETER;
  if (oa_initialized) return ALREADY_INITIALIZED;
  oa_initialized = 1;
  oa_threads = data->threads_number;
  log_message(LEVEL_INFO, "on-access initialized with %u threads", oa_threads);
  return SUCCESS;
}

/* One new on-access instance per on-access thread, each handed to init_callback. */
int SAVAPI_OA_create_instances(instance_callback init_callback, instance_callback uninit_callback) {
  if (!oa_initialized) return NOT_INITIALIZED;
  if (!init_callback || !uninit_callback) return INVALID_PARAMETER;
  oa_uninit_callback = uninit_callback;
  for (uint32_t i = 0; i < oa_threads; i++) {
    struct instance *instance = new_instance(1);
    if (!instance) return UNKNOWN;
    init_callback(instance);
  }
  log_message(LEVEL_INFO, "%u on-access instances created", oa_threads);
  return SUCCESS;
}

int SAVAPI_OA_start_scan(void) {
  if (!oa_initialized || !oa_uninit_callback) return NOT_INITIALIZED;
  oa_scanning = 1;
  log_message(LEVEL_INFO, "on-access scan started");
  return SUCCESS;
}

int SAVAPI_OA_stop_scan(void) {
  if (!oa_scanning) return NOT_INITIALIZED;
  oa_scanning = 0;
  log_message(LEVEL_INFO, "on-access scan stopped");
  return SUCCESS;
}

/* Hands each on-access instance to the uninit callback, then frees it. */
int SAVAPI_OA_uninitialize(void) {
  if (!oa_initialized) return NOT_INITIALIZED;
  for (int i = 0; i < MAX_INSTANCES; i++)
    if (instances[i] && instances[i]->on_access) {
      oa_uninit_callback(instances[i]);
      free(instances[i]);
      instances[i] = NULL;
    }
  oa_initialized = oa_scanning = 0;
  oa_uninit_callback = NULL;
  log_message(LEVEL_INFO, "on-access uninitialized");
  return SUCCESS;
}

int SAVAPI_uninitialize(void) {
  if (!initialized) return NOT_INITIALIZED;
  if (oa_initialized) SAVAPI_OA_uninitialize();
  for (int i = 0; i < MAX_INSTANCES; i++) {
    free(instances[i]);
    instances[i] = NULL;
  }
  initialized = apc_initialized = 0;
  log_message(LEVEL_INFO, "engine uninitialized");
  return SUCCESS;
}

int SAVAPI_create_instance(void **instance) {
  if (!initialized) return NOT_INITIALIZED;
  if (!instance) return INVALID_PARAMETER;
  if (!(*instance = new_instance(0))) return UNKNOWN;
  return SUCCESS;
}

int SAVAPI_release_instance(void **instance) {
  int index = instance ? find_instance(*instance) : -1;
  if (index < 0 || instances[index]->on_access) return INVALID_PARAMETER;
  free(instances[index]);
  instances[index] = NULL;
  *instance = NULL;
  return SUCCESS;
}

/* Writes the names of the malware this stand-in knows into the directory's names file. */
int SAVAPI_extract_malware_names(const uint16_t *directory) {
  char path[MAX_PATH_BYTES];
  FILE *file;
  if (!initialized) return NOT_INITIALIZED;
  if (!is_directory(directory, path)) return PATH_NOT_FOUND;
  strncat(path, "/malware_names.txt", sizeof path - strlen(path) - 1);
  if (!(file = fopen(path, "w"))) return UNKNOWN;
  fputs("Eicar-Test-Signature\n", file);
  fclose(file);
  strcpy(malware_names_file, path);
  log_message(LEVEL_INFO, "malware names written to %s", path);
  return SUCCESS;
}

int SAVAPI_get(void *instance, uint32_t option, uint16_t *value, uint32_t *size) {
  uint32_t capacity;
  if (find_instance(instance) < 0 || !value || !size || option != OPTION_MALWARE_NAMES_FILE) return INVALID_PARAMETER;
  capacity = *size;
  *size = (uint32_t)to_utf16(malware_names_file, value, capacity) + 1;
  return *size <= capacity ? SUCCESS : INVALID_PARAMETER;
}
