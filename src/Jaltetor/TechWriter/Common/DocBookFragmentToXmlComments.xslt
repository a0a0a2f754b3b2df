<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the article that CommentBlock.WriteContentTo writes into .NET XML documentation comments,
  in the form that XmlCommentsToDocBook.xslt reads back: summary, remarks, example, param, enum,
  column, exception (with cref) and returns. Lists are written as list elements; what XML
  comments have no element for (tables, headings, images, bold, italic, sub- and superscript,
  line breaks) is written as the HTML that documentation tools accept.
-->
<xsl:stylesheet version="1.0"
  xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
  xmlns:d="http://docbook.org/ns/docbook"
  xmlns:xlink="http://www.w3.org/1999/xlink"
  exclude-result-prefixes="d xlink">

  <xsl:output method="xml" omit-xml-declaration="yes"/>

  <xsl:template match="/">
    <xsl:apply-templates select="d:article/d:section"/>
  </xsl:template>

  <xsl:template match="d:section[@role = 'summary' or @role = 'remarks' or @role = 'example' or @role = 'returns']">
    <xsl:element name="{@role}">
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:section[@role = 'params' or @role = 'enums' or @role = 'columns' or @role = 'exceptions']">
    <xsl:apply-templates select="d:section"/>
  </xsl:template>

  <xsl:template match="d:section[@role = 'param' or @role = 'enum' or @role = 'column']">
    <xsl:element name="{@role}">
      <xsl:attribute name="name"><xsl:value-of select="d:title"/></xsl:attribute>
      <xsl:apply-templates select="node()[not(self::d:title)]"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:section[@role = 'exception']">
    <exception cref="{d:title}">
      <xsl:apply-templates select="node()[not(self::d:title)]"/>
    </exception>
  </xsl:template>

  <xsl:template match="d:para">
    <para><xsl:apply-templates/></para>
  </xsl:template>

  <xsl:template match="d:emphasis[@role = 'strong' or @role = 'bold']">
    <b><xsl:apply-templates/></b>
  </xsl:template>

  <xsl:template match="d:emphasis">
    <i><xsl:apply-templates/></i>
  </xsl:template>

  <xsl:template match="d:code | d:literal">
    <c><xsl:value-of select="."/></c>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <code><xsl:value-of select="."/></code>
  </xsl:template>

  <xsl:template match="d:subscript">
    <sub><xsl:apply-templates/></sub>
  </xsl:template>

  <xsl:template match="d:superscript">
    <sup><xsl:apply-templates/></sup>
  </xsl:template>

  <xsl:template match="d:link[@linkend]">
    <see cref="{@linkend}">
      <xsl:apply-templates/>
    </see>
  </xsl:template>

  <xsl:template match="d:link[@xlink:href]">
    <see href="{@xlink:href}">
      <xsl:apply-templates/>
    </see>
  </xsl:template>

  <xsl:template match="d:itemizedlist | d:simplelist">
    <list type="bullet">
      <xsl:apply-templates select="d:listitem | d:member"/>
    </list>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <list type="number">
      <xsl:apply-templates select="d:listitem"/>
    </list>
  </xsl:template>

  <xsl:template match="d:listitem | d:member">
    <item><description><xsl:apply-templates/></description></item>
  </xsl:template>

  <xsl:template match="d:variablelist">
    <list type="table">
      <xsl:for-each select="d:varlistentry">
        <item>
          <term><xsl:apply-templates select="d:term/node()"/></term>
          <description><xsl:apply-templates select="d:listitem/node()"/></description>
        </item>
      </xsl:for-each>
    </list>
  </xsl:template>

  <xsl:template match="d:bridgehead">
    <xsl:variable name="level" select="substring-after(@renderas, 'sect')"/>
    <xsl:element name="{concat('h', substring(concat($level, '1'), 1, 1))}">
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:informaltable">
    <table><xsl:apply-templates select="d:col | d:thead | d:tbody | d:tfoot | d:tr"/></table>
  </xsl:template>

  <xsl:template match="d:col">
    <col>
      <xsl:copy-of select="@width"/>
    </col>
  </xsl:template>

  <xsl:template match="d:thead | d:tbody | d:tfoot | d:tr">
    <xsl:element name="{local-name()}">
      <xsl:apply-templates select="d:tr | d:th | d:td"/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:th | d:td">
    <xsl:element name="{local-name()}">
      <xsl:copy-of select="@colspan | @rowspan"/>
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:mediaobject">
    <img>
      <xsl:attribute name="src">
        <xsl:choose>
          <xsl:when test="d:imageobject[not(@role = 'print')]/d:imagedata[not(@role = 'print')]">
            <xsl:value-of select="d:imageobject[not(@role = 'print')]/d:imagedata[not(@role = 'print')]/@fileref"/>
          </xsl:when>
          <xsl:otherwise>
            <xsl:value-of select="d:imageobject/d:imagedata/@fileref"/>
          </xsl:otherwise>
        </xsl:choose>
      </xsl:attribute>
    </img>
  </xsl:template>

  <xsl:template match="processing-instruction('lb')">
    <br/>
  </xsl:template>

</xsl:stylesheet>
