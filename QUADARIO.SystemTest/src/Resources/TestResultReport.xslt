<?xml version="1.0" encoding="utf-8"?>
<!-- Turns a system test result document (rstResult) into the HTML report. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:r="http://rst.example/rst" exclude-result-prefixes="r">
  <xsl:output method="html" encoding="utf-8" indent="yes"/>
  <xsl:template match="/r:rstResult">
    <html>
      <head><title>System Test Result</title></head>
      <body>
        <h1>System Test Result</h1>
        <p>Machine: <xsl:value-of select="r:machineID"/>, <xsl:value-of select="r:localDateTime"/>, <xsl:value-of select="r:runningMode"/> run</p>
        <p>Product: <xsl:value-of select="r:product/@name"/>&#160;<xsl:value-of select="r:product/@version"/></p>
        <xsl:for-each select="r:testGroups/r:testGroup">
          <xsl:variable name="group" select="@id"/>
          <h2><xsl:value-of select="."/></h2>
          <table border="1" cellspacing="0" cellpadding="3">
            <tr><th>Test</th><th>Status</th><th>Value</th><th>Description</th><th>Recommendation</th></tr>
            <xsl:for-each select="/r:rstResult/r:testCases/r:testCase[r:group = $group]">
              <tr>
                <td><xsl:value-of select="r:title"/></td>
                <td><xsl:value-of select="r:valid"/></td>
                <td><xsl:value-of select="r:value"/></td>
                <td><xsl:value-of select="r:description"/></td>
                <td><xsl:value-of select="r:recommendation"/></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
