<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the article that CommentBlock.WriteContentTo writes into HTML comment text, in the form
  that CommentBlock.FromHtml (through HtmlUtility) reads back:
  * the summary first, as one paragraph (empty when there are only remarks), then the remarks;
  * every other section as a div whose class is the section role, and the name of a parameter,
    enumeration value, column or exception as a span with the class "title".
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

  <xsl:template match="d:section[@role = 'summary' or @role = 'remarks']">
    <!-- Remarks without a summary follow an empty paragraph, which is read back as the summary. -->
    <xsl:if test="@role = 'remarks' and node() and not(preceding-sibling::d:section[@role = 'summary']/node())">
      <p/>
    </xsl:if>
    <xsl:call-template name="blocks">
      <xsl:with-param name="nodes" select="node()"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="d:section[@role = 'example' or @role = 'returns']">
    <div class="{@role}">
      <xsl:apply-templates/>
    </div>
  </xsl:template>

  <xsl:template match="d:section[@role = 'params' or @role = 'enums' or @role = 'columns' or @role = 'exceptions']">
    <div class="{@role}">
      <xsl:apply-templates select="d:section"/>
    </div>
  </xsl:template>

  <xsl:template match="d:section[@role = 'param' or @role = 'enum' or @role = 'column' or @role = 'exception']">
    <div class="{@role}">
      <span class="title"><xsl:value-of select="d:title"/></span>
      <xsl:text> </xsl:text>
      <xsl:apply-templates select="node()[not(self::d:title)]"/>
    </div>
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
