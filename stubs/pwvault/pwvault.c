/*
 * Stand-in for the native password vault library pwvault.dll (and for kernel32!SetDllDirectory,
 * which Linux lacks), as PasswordVaultAPI calls them. Built into libpwvault.so by build.sh and
 * mapped by the dllmap entries of PasswordVaultAPI.dll.config.
 *
 * The vault is the plain file pwvault.txt in the folder last given to SetDllDirectory (PWVAULT_HOME),
 * one property a line: group<TAB>property<TAB>value.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define VAULT_FILE "pwvault.txt"

/* return codes of PW_CLIENT_VAULT_RC */
enum
{
    RC_PWV_SUCCESS = 0,
    RC_PWV_ERR_APP_GROUP_DOESNOT_EXIST = 7,
    RC_PWV_ERR_DATA_PROPERTY_DOESNOT_EXIST = 9,
    RC_PWV_ERR_MEM_ALLOC = 14,
    RC_PWV_CANT_GET_DATA_FOLDER = 24,
    RC_PWV_ERR_CANT_OPEN_DATA_FILE = 41,
    RC_PWV_WRONG_INPUT_PARAMETERS = 253
};

static char dataFolder[4096];

int SetDllDirectory(const char *path)
{
    if (path == NULL || strlen(path) >= sizeof(dataFolder))
    {
        return 0;
    }
    strcpy(dataFolder, path);
    return 1;
}

int pwv_getProperty(const char *groupName, const char *propertyName, char **propertyValue)
{
    char fileName[sizeof(dataFolder) + sizeof(VAULT_FILE) + 1];
    char line[4096];
    int rc = RC_PWV_ERR_APP_GROUP_DOESNOT_EXIST;
    FILE *file;

    if (groupName == NULL || propertyName == NULL || propertyValue == NULL)
    {
        return RC_PWV_WRONG_INPUT_PARAMETERS;
    }
    *propertyValue = NULL;
    if (dataFolder[0] == '\0')
    {
        return RC_PWV_CANT_GET_DATA_FOLDER;
    }
    snprintf(fileName, sizeof(fileName), "%s/%s", dataFolder, VAULT_FILE);
    file = fopen(fileName, "r");
    if (file == NULL)
    {
        return RC_PWV_ERR_CANT_OPEN_DATA_FILE;
    }
    while (fgets(line, sizeof(line), file) != NULL)
    {
        char *property = strchr(line, '\t');
        char *value = property != NULL ? strchr(property + 1, '\t') : NULL;
        if (value == NULL)
        {
            continue;
        }
        *property++ = '\0';
        *value++ = '\0';
        if (strcmp(line, groupName) != 0)
        {
            continue;
        }
        rc = RC_PWV_ERR_DATA_PROPERTY_DOESNOT_EXIST;
        if (strcmp(property, propertyName) == 0)
        {
            value[strcspn(value, "\r\n")] = '\0';
            *propertyValue = strdup(value);
            rc = *propertyValue != NULL ? RC_PWV_SUCCESS : RC_PWV_ERR_MEM_ALLOC;
            break;
        }
    }
    fclose(file);
    return rc;
}

int pwv_Free(char **propertyValue)
{
    if (propertyValue == NULL)
    {
        return RC_PWV_WRONG_INPUT_PARAMETERS;
    }
    free(*propertyValue);
    *propertyValue = NULL;
    return RC_PWV_SUCCESS;
}

const char *pwv_get_ErrorMessage(int rc)
{
    switch (rc)
    {
        case 0: return "Success";
        case 4: return "Cannot open the config file";
        case 5: return "Cannot lock the config file";
        case 6: return "Cannot unlock the config file";
        case 7: return "Application group does not exist";
        case 8: return "Cannot open the context file";
        case 9: return "Data property does not exist";
        case 14: return "Memory allocation failed";
        case 21: return "Failed to decrypt data";
        case 23: return "Application group name is reserved";
        case 24: return "Cannot get the data folder";
        case 25: return "Cannot get the config folder";
        case 27: return "Unsupported option";
        case 28: return "Unsupported encryption";
        case 29: return "Unsupported hash method";
        case 30: return "Load library failed";
        case 41: return "Cannot open the data file";
        case 43: return "Data hash not matched";
        case 45: return "Property name has an invalid length";
        case 50: return "JNI error";
        case 253: return "Wrong input parameters";
        default: return "Other errors";
    }
}
