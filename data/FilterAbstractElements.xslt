<?xml version="1.0" encoding="utf-8"?>
<!-- Filter of the data preview: drops the elements whose value is empty and unwraps the folder
     elements (the abstract ones of BankStatement.xml below the document element), so that the
     mapping result reads into the tables BankStatement, BankStatementRow and MultiPayment. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />

  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()" />
    </xsl:copy>
  </xsl:template>

  <xsl:template match="*[not(normalize-space(.))]" />

  <xsl:template match="/*//Rows|/*//Payments">
    <xsl:apply-templates />
  </xsl:template>
</xsl:stylesheet>
