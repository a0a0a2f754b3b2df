/*
 * Stand-in for HTML Help Workshop's compiler DLL (hha.dll), which cannot be had here.
 *
 * Exports HHA_CompileHHP as Help1Output calls it (Common/Help1OutputNative.cs): it compiles an
 * HTML Help project (.hhp) into the .chm that the project's "Compiled file" names, with chmcmd
 * (the CHM compiler of Free Pascal, Debian package fp-utils-3.2.2).
 *
 * Help1Output names the project and its files by absolute paths joined with backslashes, which
 * chmcmd cannot read. So a converted copy of the project is written beside it: backslashes
 * turned into slashes, each file of [FILES] named relative to the project's folder, and a file
 * from another folder (the build's images) copied into the project's folder first, so that the
 * pages find it by its bare name; the contents and index files are left to chmcmd, which adds
 * them itself. chmcmd runs in the project's folder on that copy.
 *
 * Every line chmcmd prints goes to the status callback; its errors and warnings also go to the
 * error callback. Returns 1 when the .chm was written, 0 otherwise.
 *
 * Build: gcc -shared -fPIC -O2 -Wall -o libhha.so hha.c
 */

#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <sys/wait.h>
#include <unistd.h>

typedef int (*compile_callback)(const char *message);

static void report(compile_callback callback, const char *format, ...)
{
	char message[4096];
	va_list args;

	va_start(args, format);
	vsnprintf(message, sizeof message - 1, format, args);
	va_end(args);
	strcat(message, "\n");
	callback(message);
}

static void slashes(char *text)
{
	for (; *text; text++)
		if (*text == '\\')
			*text = '/';
}

static char *join(const char *folder, const char *name)
{
	char *path = malloc(strlen(folder) + strlen(name) + 2);

	sprintf(path, "%s/%s", folder, name);
	return path;
}

static char *read_file(const char *path)
{
	FILE *file = fopen(path, "rb");
	char *text;
	long size;

	if (file == NULL)
		return NULL;
	fseek(file, 0, SEEK_END);
	size = ftell(file);
	fseek(file, 0, SEEK_SET);
	text = malloc(size + 1);
	text[fread(text, 1, size, file)] = '\0';
	fclose(file);
	return text;
}

static int copy_file(const char *from, const char *to)
{
	char buffer[32768];
	size_t length;
	FILE *in = fopen(from, "rb");
	FILE *out;

	if (in == NULL)
		return -1;
	out = fopen(to, "wb");
	if (out == NULL) {
		fclose(in);
		return -1;
	}
	while ((length = fread(buffer, 1, sizeof buffer, in)) > 0)
		fwrite(buffer, 1, length, out);
	fclose(in);
	return fclose(out);
}

/* The value of an [OPTIONS] line, or NULL. */
static char *option(const char *text, const char *key)
{
	const char *value = strstr(text, key);

	if (value == NULL)
		return NULL;
	value += strlen(key);
	return strndup(value, strcspn(value, "\r\n"));
}

/* A line of chmcmd that tells of a problem. */
static int is_problem(const char *line)
{
	return strncmp(line, "Error", 5) == 0 || strncmp(line, "Warning", 7) == 0
		|| strstr(line, "Error:") != NULL || strstr(line, "exception") != NULL;
}

int HHA_CompileHHP(const char *projectFile, compile_callback errorCallback,
	compile_callback statusCallback, void *data)
{
	char *project = strdup(projectFile);
	char *folder, *name, *text, *line, *next, *converted, *compiled = NULL, *contents, *index;
	const char *section = "";
	size_t folderLength;
	FILE *out;
	int pipes[2], status, problems = 0, result;
	char output[4096];
	FILE *in;
	pid_t pid;
	struct stat info;

	(void)data;
	slashes(project);
	name = strrchr(project, '/');
	if (name == NULL) {
		folder = strdup(".");
		name = project;
	} else {
		folder = strndup(project, name - project);
		name++;
	}
	folderLength = strlen(folder);

	text = read_file(project);
	if (text == NULL) {
		report(errorCallback, "Error: cannot read the project %s: %s", project, strerror(errno));
		return 0;
	}
	slashes(text);
	contents = option(text, "\nContents file=");
	index = option(text, "\nIndex file=");

	/* The converted copy: <project>-chmcmd.hhp */
	converted = malloc(strlen(name) + 12);
	strcpy(converted, name);
	if (strrchr(converted, '.') != NULL)
		*strrchr(converted, '.') = '\0';
	strcat(converted, "-chmcmd.hhp");
	line = join(folder, converted);
	out = fopen(line, "w");
	if (out == NULL) {
		report(errorCallback, "Error: cannot write %s: %s", line, strerror(errno));
		return 0;
	}
	free(line);

	for (line = text; line != NULL; line = next) {
		next = strchr(line, '\n');
		if (next != NULL)
			*next++ = '\0';
		if (*line != '\0' && line[strlen(line) - 1] == '\r')
			line[strlen(line) - 1] = '\0';

		if (line[0] == '[') {
			section = line;
		} else if (strcmp(section, "[FILES]") == 0 && line[0] == '/') {
			if (strncmp(line, folder, folderLength) == 0 && line[folderLength] == '/') {
				line += folderLength + 1;
			} else {
				char *target = join(folder, strrchr(line, '/') + 1);

				if (copy_file(line, target) != 0)
					report(errorCallback, "Error: cannot copy %s into the project folder: %s", line, strerror(errno));
				free(target);
				line = strrchr(line, '/') + 1;
			}
			/* chmcmd adds the contents and index files itself. */
			if ((contents != NULL && strcmp(line, contents) == 0) || (index != NULL && strcmp(line, index) == 0))
				continue;
		} else if (strcmp(section, "[OPTIONS]") == 0 && strncmp(line, "Compiled file=", 14) == 0) {
			compiled = line[14] == '/' ? strdup(line + 14) : join(folder, line + 14);
		}
		fprintf(out, "%s\n", line);
	}
	fclose(out);

	/* An old help file must not pass for the new one. */
	if (compiled != NULL && unlink(compiled) != 0 && errno != ENOENT) {
		report(errorCallback, "Error: cannot replace %s: %s", compiled, strerror(errno));
		return 0;
	}

	if (pipe(pipes) != 0) {
		report(errorCallback, "Error: cannot run chmcmd: %s", strerror(errno));
		return 0;
	}
	pid = fork();
	if (pid == 0) {
		static const char failed[] = "Error: cannot run chmcmd\n";

		dup2(pipes[1], 1);
		dup2(pipes[1], 2);
		close(pipes[0]);
		close(pipes[1]);
		if (chdir(folder) == 0)
			execlp("chmcmd", "chmcmd", converted, (char *)NULL);
		if (write(2, failed, sizeof failed - 1) < 0)
			_exit(126);
		_exit(127);
	}
	close(pipes[1]);
	if (pid < 0) {
		close(pipes[0]);
		report(errorCallback, "Error: cannot run chmcmd: %s", strerror(errno));
		return 0;
	}

	in = fdopen(pipes[0], "r");
	while (fgets(output, sizeof output - 1, in) != NULL) {
		if (output[strlen(output) - 1] != '\n')
			strcat(output, "\n");
		statusCallback(output);
		if (is_problem(output)) {
			errorCallback(output);
			problems++;
		}
	}
	fclose(in);

	/* The runtime may reap the child first; then the written file tells. */
	result = 1;
	if (waitpid(pid, &status, 0) == pid && !(WIFEXITED(status) && WEXITSTATUS(status) == 0)) {
		result = 0;
		if (problems == 0)
			report(errorCallback, "Error: chmcmd failed (status %d)", status);
	}
	if (compiled != NULL && (stat(compiled, &info) != 0 || info.st_size == 0)) {
		if (result == 1 && problems == 0)
			report(errorCallback, "Error: chmcmd did not write %s", compiled);
		result = 0;
	}

	free(compiled);
	free(contents);
	free(index);
	free(converted);
	free(text);
	free(folder);
	free(project);
	return result;
}
