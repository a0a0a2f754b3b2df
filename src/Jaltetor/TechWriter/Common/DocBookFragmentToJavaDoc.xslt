<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the article that CommentBlock.WriteContentTo writes into JavaDoc comment text, in the form
  that CommentBlock.FromJavaDoc reads back: the summary, the remarks as HTML paragraphs, then one
  block tag per line (@example, @param, @enum, @column, @throws, @return). A name with a space is
  written in brackets. Formatting is HTML, as in JavaDoc. Links are {@link id text} in the
  summary and remarks, and <a href="#id"> inside block tags, where FromJavaDoc would split an
  inline tag at its "@".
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

  <xsl:template match="d:section[@role = 'summary']">
    <xsl:apply-templates/>
  </xsl:template>

  <xsl:template match="d:section[@role = 'remarks']">
    <xsl:if test="preceding-sibling::d:section">
      <xsl:text>&#10;</xsl:text>
    </xsl:if>
    <xsl:call-template name="blocks">
      <xsl:with-param name="nodes" select="node()"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="d:section[@role = 'params' or @role = 'enums' or @role = 'columns' or @role = 'exceptions']">
    <xsl:apply-templates select="d:section"/>
  </xsl:template>

  <xsl:template match="d:section[@role = 'example' or @role = 'returns' or @role = 'param' or @role = 'enum' or @role = 'column' or @role = 'exception']">
    <xsl:if test="preceding::d:section or ancestor::d:section/preceding-sibling::d:section">
      <xsl:text>&#10;</xsl:text>
    </xsl:if>
    <xsl:choose>
      <xsl:when test="@role = 'returns'">@return </xsl:when>
      <xsl:when test="@role = 'exception'">@throws </xsl:when>
      <xsl:otherwise>@<xsl:value-of select="@role"/><xsl:text> </xsl:text></xsl:otherwise>
    </xsl:choose>
    <xsl:if test="d:title">
      <xsl:choose>
        <xsl:when test="contains(d:title, ' ')">[<xsl:value-of select="d:title"/>]</xsl:when>
        <xsl:otherwise><xsl:value-of select="d:title"/></xsl:otherwise>
      </xsl:choose>
      <xsl:text> </xsl:text>
    </xsl:if>
    <xsl:variable name="nodes" select="node()[not(self::d:title)]"/>
    <xsl:choose>
      <!-- A single paragraph is written as its text. -->
      <xsl:when test="count($nodes[self::* or normalize-space(.) != '']) = 1 and $nodes[self::d:para]">
        <xsl:apply-templates select="$nodes[self::d:para]/node()"/>
      </xsl:when>
      <xsl:otherwise>
        <xsl:apply-templates select="$nodes"/>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <!-- Content with no block element is one paragraph. -->
  <xsl:template name="blocks">
    <xsl:param name="nodes"/>
    <xsl:choose>
      <xsl:when test="$nodes[self::d:para or self::d:programlisting or self::d:itemizedlist or self::d:orderedlist
                      or self::d:variablelist or self::d:simplelist or self::d:informaltable or self::d:bridgehead]">
        <xsl:apply-templates select="$nodes"/>
      </xsl:when>
      <xsl:when test="$nodes">
        <p><xsl:apply-templates select="$nodes"/></p>
      </xsl:when>
    </xsl:choose>
  </xsl:template>

  <xsl:template match="d:link[@linkend][ancestor::d:section[@role = 'summary' or @role = 'remarks']]" priority="1">
    <xsl:text>{@link </xsl:text>
    <xsl:value-of select="@linkend"/>
    <xsl:text> </xsl:text>
    <xsl:apply-templates/>
    <xsl:if test="not(node())"><xsl:value-of select="@linkend"/></xsl:if>
    <xsl:text>}</xsl:text>
  </xsl:template>

  <xsl:template match="d:para">
    <p>
      <xsl:if test="@role = 'center' or @role = 'right'">
        <xsl:attribute name="align"><xsl:value-of select="@role"/></xsl:attribute>
      </xsl:if>
      <xsl:apply-templates/>
    </p>
  </xsl:template>

  <xsl:template match="d:emphasis[@role = 'strong' or @role = 'bold']">
    <b><xsl:apply-templates/></b>
  </xsl:template>

  <xsl:template match="d:emphasis">
    <i><xsl:apply-templates/></i>
  </xsl:template>

  <xsl:template match="d:code | d:literal">
    <code><xsl:apply-templates/></code>
  </xsl:template>

  <xsl:template match="d:subscript">
    <sub><xsl:apply-templates/></sub>
  </xsl:template>

  <xsl:template match="d:superscript">
    <sup><xsl:apply-templates/></sup>
  </xsl:template>

  <xsl:template match="d:link[@linkend]">
    <a href="#{@linkend}">
      <xsl:apply-templates/>
      <xsl:if test="not(node())"><xsl:value-of select="@linkend"/></xsl:if>
    </a>
  </xsl:template>

  <xsl:template match="d:link[@xlink:href]">
    <a href="{@xlink:href}">
      <xsl:apply-templates/>
      <xsl:if test="not(node())"><xsl:value-of select="@xlink:href"/></xsl:if>
    </a>
  </xsl:template>

  <xsl:template match="d:programlisting">
    <pre><xsl:value-of select="."/></pre>
  </xsl:template>

  <xsl:template match="d:bridgehead">
    <xsl:variable name="level" select="substring-after(@renderas, 'sect')"/>
    <xsl:element name="{concat('h', substring(concat($level, '1'), 1, 1))}">
      <xsl:apply-templates/>
    </xsl:element>
  </xsl:template>

  <xsl:template match="d:itemizedlist | d:simplelist">
    <ul><xsl:apply-templates select="d:listitem | d:member"/></ul>
  </xsl:template>

  <xsl:template match="d:orderedlist">
    <ol>
      <xsl:choose>
        <xsl:when test="@numeration = 'loweralpha'"><xsl:attribute name="type">a</xsl:attribute></xsl:when>
        <xsl:when test="@numeration = 'upperalpha'"><xsl:attribute name="type">A</xsl:attribute></xsl:when>
        <xsl:when test="@numeration = 'lowerroman'"><xsl:attribute name="type">i</xsl:attribute></xsl:when>
        <xsl:when test="@numeration = 'upperroman'"><xsl:attribute name="type">I</xsl:attribute></xsl:when>
      </xsl:choose>
      <xsl:if test="@startingnumber">
        <xsl:attribute name="start"><xsl:value-of select="@startingnumber"/></xsl:attribute>
      </xsl:if>
      <xsl:apply-templates select="d:listitem"/>
    </ol>
  </xsl:template>

  <xsl:template match="d:listitem | d:member">
    <li><xsl:apply-templates/></li>
  </xsl:template>

  <xsl:template match="d:variablelist">
    <dl><xsl:apply-templates select="d:varlistentry"/></dl>
  </xsl:template>

  <xsl:template match="d:varlistentry">
    <xsl:for-each select="d:term">
      <dt><xsl:apply-templates/></dt>
    </xsl:for-each>
    <xsl:for-each select="d:listitem">
      <dd><xsl:apply-templates/></dd>
    </xsl:for-each>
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
