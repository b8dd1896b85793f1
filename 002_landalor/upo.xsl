<?xml version="1.0" encoding="UTF-8"?>
<!-- The receipt (UPO) as an HTML page: each field of the confirmation with its value. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="UTF-8" indent="yes"/>
  <xsl:template match="/*">
    <html>
      <head><title>Urzędowe Poświadczenie Odbioru</title></head>
      <body>
        <h1>Urzędowe Poświadczenie Odbioru dokumentu elektronicznego</h1>
        <table border="1" cellpadding="4">
          <xsl:for-each select="*">
            <tr>
              <th align="left"><xsl:value-of select="local-name()"/></th>
              <td><xsl:value-of select="."/><xsl:for-each select="@*"> (<xsl:value-of select="local-name()"/>: <xsl:value-of select="."/>)</xsl:for-each></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
