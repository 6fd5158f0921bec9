/* Stand-in for the Windows Installer's msi.dll (MsiEnumRelatedProducts only), for UninstallHelper under Mono.
   The installed products are the lines "<upgrade code> <product code>" of the file named by MSI_PRODUCTS. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

unsigned int MsiEnumRelatedProducts(const char *upgradeCode, int reserved, int index, char *productCode)
{
    char upgrade[64], product[64];
    const char *path = getenv("MSI_PRODUCTS");
    FILE *f;
    if (upgradeCode == NULL || strlen(upgradeCode) != 38 || upgradeCode[0] != '{' || upgradeCode[37] != '}' || reserved != 0)
        return 87; /* ERROR_INVALID_PARAMETER */
    if (path == NULL || (f = fopen(path, "r")) == NULL)
        return 259; /* ERROR_NO_MORE_ITEMS */
    while (fscanf(f, "%63s %63s", upgrade, product) == 2)
    {
        if (strcasecmp(upgrade, upgradeCode) == 0 && index-- == 0)
        {
            strcpy(productCode, product);
            fclose(f);
            return 0;
        }
    }
    fclose(f);
    return 259;
}
