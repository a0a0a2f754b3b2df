<?xml version="1.0" encoding="utf-8"?>
<!--
	Turns the DocBook article of a build (output.xml) into the pages of the HTML output.

	HtmlOutput splits the result at lines that start with <DIV class="snip">name</DIV>:
	the first snippet, techwriter.toc, holds <toc>the table of contents</toc>; every other
	snippet is one page (<html><head><title/></head><body/></html>, no attributes on html,
	head or title) that HtmlOutput pours into HtmlTemplate.html. Markers after the first are
	preceded by a line feed, and nothing else in the output starts a line with a marker.

	Pages: $default (cover and overview), one page per topic section named after its xml:id,
	and the index page when the topics have keywords.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:d="http://docbook.org/ns/docbook"
	xmlns:xlink="http://www.w3.org/1999/xlink"
	exclude-result-prefixes="d xlink">

	<xsl:output method="html" indent="no" encoding="utf-8"/>

	<xsl:strip-space elements="d:article d:info d:cover d:section d:informaltable d:thead d:tbody d:tr d:itemizedlist d:orderedlist d:variablelist d:varlistentry d:simplelist d:mediaobject d:imageobject d:keywordset"/>

	<xsl:param name="license" select="'full'"/>
	<xsl:param name="default" select="'index.html'"/>
	<xsl:param name="enableLinks" select="true()"/>
	<xsl:param name="maxlevels" select="1"/>
	<xsl:param name="tocText" select="'Table of Contents'"/>
	<xsl:param name="indexText" select="'Index'"/>
	<xsl:param name="overviewText" select="'Overview'"/>
	<xsl:param name="imageFolder" select="''"/>

	<!-- Characters that may not appear in a page name or a fragment, and what replaces them. -->
	<xsl:variable name="unsafe">&#9;&#10;&#13; "#%&amp;'*/:;&lt;&gt;?\|</xsl:variable>
	<xsl:variable name="safe">__________________</xsl:variable>

	<xsl:variable name="title" select="string(/d:article/d:title)"/>
	<xsl:variable name="topics" select="//d:section[@role = 'topic']"/>
	<xsl:variable name="keywords" select="//d:info/d:keywordset/d:keyword[normalize-space()]"/>
	<xsl:variable name="indexPage">
		<xsl:choose>
			<xsl:when test="substring($default, string-length($default) - 4) = '.html'">
				<xsl:value-of select="concat(substring($default, 1, string-length($default) - 5), '_index.html')"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="concat($default, '_index.html')"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:variable>
	<xsl:variable name="pageCount" select="1 + count($topics) + number(boolean($keywords))"/>
	<xsl:variable name="images">
		<xsl:if test="$imageFolder != ''">
			<xsl:value-of select="concat($imageFolder, '/')"/>
		</xsl:if>
	</xsl:variable>

	<xsl:key name="id" match="*[@xml:id]" use="@xml:id"/>
	<xsl:key name="keyword" match="d:keyword" use="normalize-space()"/>
	<xsl:key name="letter" match="d:keyword" use="translate(substring(normalize-space(), 1, 1), 'abcdefghijklmnopqrstuvwxyz', 'ABCDEFGHIJKLMNOPQRSTUVWXYZ')"/>

	<!-- **************************************************
	     Snippets
	     ************************************************** -->

	<xsl:template match="/">
		<DIV class="snip">techwriter.toc</DIV>
		<toc>
			<xsl:call-template name="toc"/>
		</toc>
		<xsl:text>&#10;</xsl:text>
		<DIV class="snip"><xsl:value-of select="$default"/></DIV>
		<xsl:apply-templates select="d:article" mode="page"/>
		<xsl:for-each select="$topics">
			<xsl:text>&#10;</xsl:text>
			<DIV class="snip"><xsl:apply-templates select="." mode="file"/></DIV>
			<xsl:apply-templates select="." mode="page">
				<xsl:with-param name="number" select="position() + 1"/>
			</xsl:apply-templates>
		</xsl:for-each>
		<xsl:if test="$keywords">
			<xsl:text>&#10;</xsl:text>
			<DIV class="snip"><xsl:value-of select="$indexPage"/></DIV>
			<xsl:call-template name="index"/>
		</xsl:if>
	</xsl:template>

	<!-- **************************************************
	     Table of contents
	     ************************************************** -->

	<xsl:template name="toc">
		<div class="toctitle"><xsl:value-of select="$tocText"/></div>
		<ul class="toc">
			<li class="toc1">
				<a href="{$default}">
					<xsl:choose>
						<xsl:when test="/d:article/d:section[@role = 'inline']">
							<xsl:value-of select="$overviewText"/>
						</xsl:when>
						<xsl:otherwise>
							<xsl:value-of select="$title"/>
						</xsl:otherwise>
					</xsl:choose>
				</a>
			</li>
			<xsl:apply-templates select="/d:article/d:section[@role = 'topic']" mode="toc"/>
			<xsl:if test="$keywords">
				<li class="toc1"><a href="{$indexPage}"><xsl:value-of select="$indexText"/></a></li>
			</xsl:if>
		</ul>
	</xsl:template>

	<xsl:template match="d:section" mode="toc">
		<xsl:param name="level" select="1"/>
		<xsl:if test="$level &lt;= $maxlevels">
			<li>
				<xsl:attribute name="class">
					<xsl:text>toc</xsl:text>
					<xsl:choose>
						<xsl:when test="$level &gt; 4">4</xsl:when>
						<xsl:otherwise><xsl:value-of select="$level"/></xsl:otherwise>
					</xsl:choose>
				</xsl:attribute>
				<a>
					<xsl:attribute name="href"><xsl:apply-templates select="." mode="file"/></xsl:attribute>
					<xsl:apply-templates select="." mode="label"/>
				</a>
				<xsl:if test="d:section[@role = 'topic'] and $level &lt; $maxlevels">
					<ul>
						<xsl:apply-templates select="d:section[@role = 'topic']" mode="toc">
							<xsl:with-param name="level" select="$level + 1"/>
						</xsl:apply-templates>
					</ul>
				</xsl:if>
			</li>
		</xsl:if>
	</xsl:template>

	<!-- The short title where the topic has one. -->
	<xsl:template match="d:section" mode="label">
		<xsl:choose>
			<xsl:when test="normalize-space(d:titleabbrev)">
				<xsl:value-of select="d:titleabbrev"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="d:title"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- **************************************************
	     Page names and link targets
	     ************************************************** -->

	<xsl:template match="d:section" mode="file">
		<xsl:choose>
			<xsl:when test="@xml:id">
				<xsl:value-of select="concat(translate(@xml:id, $unsafe, $safe), '.html')"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="concat('topic-', generate-id(), '.html')"/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<!-- page.html#id of the page that holds an element with an xml:id. -->
	<xsl:template match="*" mode="href">
		<xsl:variable name="topic" select="ancestor-or-self::d:section[@role = 'topic'][1]"/>
		<xsl:choose>
			<xsl:when test="$topic">
				<xsl:apply-templates select="$topic" mode="file"/>
			</xsl:when>
			<xsl:otherwise>
				<xsl:value-of select="$default"/>
			</xsl:otherwise>
		</xsl:choose>
		<xsl:value-of select="concat('#', translate(@xml:id, $unsafe, $safe))"/>
	</xsl:template>

	<xsl:template match="@xml:id" mode="id">
		<xsl:attribute name="id">
			<xsl:value-of select="translate(., $unsafe, $safe)"/>
		</xsl:attribute>
	</xsl:template>

	<!-- **************************************************
	     Pages
	     ************************************************** -->

	<xsl:template match="d:article" mode="page">
		<html>
			<head>
				<title><xsl:value-of select="$title"/></title>
			</head>
			<xsl:call-template name="body">
				<xsl:with-param name="number" select="1"/>
				<xsl:with-param name="content">
					<xsl:apply-templates select="d:info/d:cover"/>
					<xsl:if test="d:section[@role = 'inline']">
						<h1 class="heading1"><xsl:value-of select="$overviewText"/></h1>
						<xsl:apply-templates select="d:section[@role = 'inline']"/>
					</xsl:if>
				</xsl:with-param>
			</xsl:call-template>
		</html>
	</xsl:template>

	<xsl:template match="d:section" mode="page">
		<xsl:param name="number"/>
		<html>
			<head>
				<title><xsl:value-of select="d:title"/></title>
			</head>
			<xsl:call-template name="body">
				<xsl:with-param name="number" select="$number"/>
				<xsl:with-param name="content">
					<h1 class="heading1">
						<xsl:apply-templates select="@xml:id" mode="id"/>
						<xsl:apply-templates select="d:title/node()"/>
					</h1>
					<xsl:apply-templates select="node()[not(self::d:title or self::d:titleabbrev or self::d:info or self::d:section[@role = 'topic'])]"/>
				</xsl:with-param>
			</xsl:call-template>
		</html>
	</xsl:template>

	<xsl:template name="index">
		<html>
			<head>
				<title><xsl:value-of select="$indexText"/></title>
			</head>
			<xsl:call-template name="body">
				<xsl:with-param name="number" select="$pageCount"/>
				<xsl:with-param name="content">
					<h1 class="heading1"><xsl:value-of select="$indexText"/></h1>
					<xsl:for-each select="$keywords[generate-id() = generate-id(key('letter', translate(substring(normalize-space(), 1, 1), 'abcdefghijklmnopqrstuvwxyz', 'ABCDEFGHIJKLMNOPQRSTUVWXYZ'))[1])]">
						<xsl:sort select="translate(substring(normalize-space(), 1, 1), 'abcdefghijklmnopqrstuvwxyz', 'ABCDEFGHIJKLMNOPQRSTUVWXYZ')"/>
						<xsl:variable name="letter" select="translate(substring(normalize-space(), 1, 1), 'abcdefghijklmnopqrstuvwxyz', 'ABCDEFGHIJKLMNOPQRSTUVWXYZ')"/>
						<div class="indexheading"><xsl:value-of select="$letter"/></div>
						<dl class="index">
							<xsl:for-each select="key('letter', $letter)[generate-id() = generate-id(key('keyword', normalize-space())[1])]">
								<xsl:sort select="normalize-space()"/>
								<dt class="indexterm"><xsl:value-of select="normalize-space()"/></dt>
								<dd class="indexpage">
									<xsl:for-each select="key('keyword', normalize-space())">
										<xsl:variable name="topic" select="ancestor::d:section[@role = 'topic'][1]"/>
										<xsl:if test="position() &gt; 1">, </xsl:if>
										<xsl:choose>
											<xsl:when test="$topic">
												<a>
													<xsl:attribute name="href"><xsl:apply-templates select="$topic" mode="file"/></xsl:attribute>
													<xsl:value-of select="$topic/d:title"/>
												</a>
											</xsl:when>
											<xsl:otherwise>
												<a href="{$default}"><xsl:value-of select="$title"/></a>
											</xsl:otherwise>
										</xsl:choose>
									</xsl:for-each>
								</dd>
							</xsl:for-each>
						</dl>
					</xsl:for-each>
				</xsl:with-param>
			</xsl:call-template>
		</html>
	</xsl:template>

	<!-- The body of a page: header, content, trial notice, footer; the watermark behind it in a
	     trial. -->
	<xsl:template name="body">
		<xsl:param name="number"/>
		<xsl:param name="content"/>
		<body>
			<div class="page">
				<xsl:if test="$license = 'trial'">
					<xsl:attribute name="style">background-image: url('<xsl:value-of select="$images"/>watermark.png')</xsl:attribute>
				</xsl:if>
				<xsl:call-template name="header-footer">
					<xsl:with-param name="role" select="'header'"/>
					<xsl:with-param name="number" select="$number"/>
				</xsl:call-template>
				<xsl:copy-of select="$content"/>
				<xsl:if test="$license = 'trial'">
					<div class="trial">
						<h5 class="subheading">Notice</h5>
						<p>This document was created with the trial version of TechWriter.  This notice is removed once a valid license is purchased.  Visit www.jaltetor.example for purchase options.</p>
					</div>
				</xsl:if>
				<xsl:call-template name="header-footer">
					<xsl:with-param name="role" select="'footer'"/>
					<xsl:with-param name="number" select="$number"/>
				</xsl:call-template>
			</div>
		</body>
	</xsl:template>

	<!-- The header or footer annotations as a three-column row; nothing when all are empty. -->
	<xsl:template name="header-footer">
		<xsl:param name="role"/>
		<xsl:param name="number"/>
		<xsl:variable name="parts" select="/d:article/d:info/d:annotation[starts-with(@role, concat($role, '-'))]"/>
		<xsl:if test="$parts[* or processing-instruction() or normalize-space()]">
			<table class="{$role}" width="100%" cellspacing="0" cellpadding="0">
				<tr>
					<td align="left" width="34%">
						<xsl:apply-templates select="$parts[@role = concat($role, '-left')]/node()">
							<xsl:with-param name="page" select="$number"/>
						</xsl:apply-templates>
					</td>
					<td align="center" width="33%">
						<xsl:apply-templates select="$parts[@role = concat($role, '-center')]/node()">
							<xsl:with-param name="page" select="$number"/>
						</xsl:apply-templates>
					</td>
					<td align="right" width="33%">
						<xsl:apply-templates select="$parts[@role = concat($role, '-right')]/node()">
							<xsl:with-param name="page" select="$number"/>
						</xsl:apply-templates>
					</td>
				</tr>
			</table>
		</xsl:if>
	</xsl:template>

	<!-- **************************************************
	     Blocks
	     ************************************************** -->

	<xsl:template match="d:title | d:titleabbrev | d:info"/>

	<xsl:template match="d:cover">
		<div class="cover">
			<xsl:apply-templates/>
		</div>
	</xsl:template>

	<xsl:template match="d:section">
		<div class="section">
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:if test="d:title">
				<h5 class="subheading"><xsl:apply-templates select="d:title/node()"/></h5>
			</xsl:if>
			<xsl:apply-templates select="node()[not(self::d:title)]"/>
		</div>
	</xsl:template>

	<xsl:template match="d:para">
		<xsl:param name="page"/>
		<xsl:if test="not(@class = 'injected') or node()">
			<p>
				<xsl:apply-templates select="@xml:id" mode="id"/>
				<xsl:if test="@role = 'center' or @role = 'right'">
					<xsl:attribute name="style">text-align: <xsl:value-of select="@role"/></xsl:attribute>
				</xsl:if>
				<xsl:apply-templates>
					<xsl:with-param name="page" select="$page"/>
				</xsl:apply-templates>
			</p>
		</xsl:if>
	</xsl:template>

	<xsl:template match="d:bridgehead">
		<xsl:param name="page"/>
		<xsl:variable name="level" select="substring-after(@renderas, 'sect')"/>
		<xsl:choose>
			<xsl:when test="$level = '1' or $level = '2' or $level = '3' or $level = '4'">
				<xsl:element name="h{$level}">
					<xsl:attribute name="class">heading<xsl:value-of select="$level"/></xsl:attribute>
					<xsl:apply-templates select="@xml:id" mode="id"/>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</xsl:element>
			</xsl:when>
			<xsl:when test="@renderas = 'other'">
				<p class="title">
					<xsl:apply-templates select="@xml:id" mode="id"/>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</p>
			</xsl:when>
			<xsl:otherwise>
				<h5 class="subheading">
					<xsl:apply-templates select="@xml:id" mode="id"/>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</h5>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:programlisting">
		<pre class="codelisting"><xsl:apply-templates/></pre>
	</xsl:template>

	<!-- A missing description: a paragraph of its own at block level, marked text in a line. -->
	<xsl:template match="d:errortext">
		<xsl:choose>
			<xsl:when test="parent::d:section or parent::d:td or parent::d:listitem">
				<p class="error"><xsl:apply-templates/></p>
			</xsl:when>
			<xsl:otherwise>
				<span class="error"><xsl:apply-templates/></span>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:itemizedlist">
		<ul>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:apply-templates select="d:listitem"/>
		</ul>
	</xsl:template>

	<xsl:template match="d:orderedlist">
		<ol>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:choose>
				<xsl:when test="@numeration = 'upperalpha'"><xsl:attribute name="type">A</xsl:attribute></xsl:when>
				<xsl:when test="@numeration = 'loweralpha'"><xsl:attribute name="type">a</xsl:attribute></xsl:when>
				<xsl:when test="@numeration = 'upperroman'"><xsl:attribute name="type">I</xsl:attribute></xsl:when>
				<xsl:when test="@numeration = 'lowerroman'"><xsl:attribute name="type">i</xsl:attribute></xsl:when>
			</xsl:choose>
			<xsl:if test="@startingnumber">
				<xsl:attribute name="start"><xsl:value-of select="@startingnumber"/></xsl:attribute>
			</xsl:if>
			<xsl:apply-templates select="d:listitem"/>
		</ol>
	</xsl:template>

	<!-- List items may hold text and links directly as well as blocks. -->
	<xsl:template match="d:listitem">
		<li>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:apply-templates/>
		</li>
	</xsl:template>

	<xsl:template match="d:simplelist[@type = 'inline']">
		<p class="simplelist">
			<xsl:for-each select="d:member">
				<xsl:if test="position() &gt; 1">, </xsl:if>
				<xsl:apply-templates/>
			</xsl:for-each>
		</p>
	</xsl:template>

	<xsl:template match="d:simplelist">
		<ul class="simplelist">
			<xsl:for-each select="d:member">
				<li><xsl:apply-templates/></li>
			</xsl:for-each>
		</ul>
	</xsl:template>

	<xsl:template match="d:variablelist">
		<dl>
			<xsl:for-each select="d:varlistentry">
				<dt><xsl:apply-templates select="d:term/node()"/></dt>
				<dd><xsl:apply-templates select="d:listitem/node()"/></dd>
			</xsl:for-each>
		</dl>
	</xsl:template>

	<!-- **************************************************
	     Tables
	     ************************************************** -->

	<xsl:template match="d:informaltable">
		<table cellspacing="0">
			<xsl:attribute name="class">
				<xsl:choose>
					<xsl:when test="@class"><xsl:value-of select="@class"/></xsl:when>
					<xsl:otherwise>reference</xsl:otherwise>
				</xsl:choose>
			</xsl:attribute>
			<xsl:apply-templates select="@xml:id" mode="id"/>
			<xsl:for-each select="d:col">
				<col width="{@width}"/>
			</xsl:for-each>
			<xsl:apply-templates select="d:thead | d:tbody | d:tr"/>
		</table>
	</xsl:template>

	<xsl:template match="d:thead">
		<thead><xsl:apply-templates select="d:tr"/></thead>
	</xsl:template>

	<xsl:template match="d:tbody">
		<tbody><xsl:apply-templates select="d:tr"/></tbody>
	</xsl:template>

	<!-- Closing rows of a content-model group carry nothing. -->
	<xsl:template match="d:tr[starts-with(@class, 'endGroup')]"/>

	<xsl:template match="d:tr">
		<tr>
			<xsl:if test="@class">
				<xsl:attribute name="class"><xsl:value-of select="@class"/></xsl:attribute>
			</xsl:if>
			<xsl:apply-templates select="d:th | d:td"/>
		</tr>
	</xsl:template>

	<xsl:template match="d:th">
		<th class="tableheading">
			<xsl:copy-of select="@align | @valign | @colspan | @rowspan"/>
			<xsl:apply-templates/>
		</th>
	</xsl:template>

	<xsl:template match="d:td">
		<xsl:param name="page"/>
		<!-- Rows of a content-model group are indented by their depth: startGroupN by N, groupN by
		     N + 1 (so group-1 is not indented). -->
		<xsl:variable name="row" select="../@class"/>
		<xsl:variable name="indent">
			<xsl:choose>
				<xsl:when test="preceding-sibling::*">0</xsl:when>
				<xsl:when test="starts-with($row, 'startGroup')">
					<xsl:value-of select="number(substring-after($row, 'startGroup'))"/>
				</xsl:when>
				<xsl:when test="starts-with($row, 'group')">
					<xsl:value-of select="number(substring-after($row, 'group')) + 1"/>
				</xsl:when>
				<xsl:otherwise>0</xsl:otherwise>
			</xsl:choose>
		</xsl:variable>
		<td>
			<xsl:copy-of select="@align | @valign | @colspan | @rowspan"/>
			<xsl:if test="@class">
				<xsl:attribute name="class"><xsl:value-of select="@class"/></xsl:attribute>
			</xsl:if>
			<xsl:if test="$indent &gt; 0">
				<xsl:attribute name="style">padding-left: <xsl:value-of select="4 + 16 * $indent"/>px</xsl:attribute>
			</xsl:if>
			<xsl:if test="@class = 'keyIcon'">
				<img src="{$images}PrimaryKeyScreen.gif" alt=""/>
			</xsl:if>
			<xsl:apply-templates>
				<xsl:with-param name="page" select="$page"/>
			</xsl:apply-templates>
		</td>
	</xsl:template>

	<!-- **************************************************
	     Images: the screen image (imagedata without role), from the images folder.
	     ************************************************** -->

	<xsl:template match="d:mediaobject">
		<xsl:variable name="screen" select="d:imageobject/d:imagedata[not(@role = 'print')]"/>
		<xsl:variable name="data" select="($screen | d:imageobject/d:imagedata[not($screen)])[1]"/>
		<xsl:if test="$data">
			<div class="mediaobject">
				<xsl:if test="$data/../@role = 'left' or $data/../@role = 'center' or $data/../@role = 'right'">
					<xsl:attribute name="style">text-align: <xsl:value-of select="$data/../@role"/></xsl:attribute>
				</xsl:if>
				<img src="{$images}{$data/@fileref}" alt="{normalize-space(d:textobject)}">
					<xsl:if test="$data/@contentwidth or $data/@contentdepth">
						<xsl:attribute name="style">
							<xsl:if test="$data/@contentwidth">
								<xsl:text>max-width: </xsl:text>
								<xsl:value-of select="$data/@contentwidth"/>
								<xsl:if test="string(number($data/@contentwidth)) != 'NaN'">px</xsl:if>
								<xsl:text>; </xsl:text>
							</xsl:if>
							<xsl:if test="$data/@contentdepth">
								<xsl:text>max-height: </xsl:text>
								<xsl:value-of select="$data/@contentdepth"/>
								<xsl:if test="string(number($data/@contentdepth)) != 'NaN'">px</xsl:if>
							</xsl:if>
						</xsl:attribute>
					</xsl:if>
				</img>
			</div>
		</xsl:if>
	</xsl:template>

	<!-- **************************************************
	     Inline
	     ************************************************** -->

	<xsl:template match="d:emphasis">
		<xsl:param name="page"/>
		<xsl:choose>
			<xsl:when test="@role = 'strong' or @role = 'bold'">
				<strong>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</strong>
			</xsl:when>
			<xsl:otherwise>
				<em>
					<xsl:apply-templates>
						<xsl:with-param name="page" select="$page"/>
					</xsl:apply-templates>
				</em>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="d:subscript">
		<xsl:param name="page"/>
		<sub>
			<xsl:apply-templates>
				<xsl:with-param name="page" select="$page"/>
			</xsl:apply-templates>
		</sub>
	</xsl:template>

	<xsl:template match="d:superscript">
		<xsl:param name="page"/>
		<sup>
			<xsl:apply-templates>
				<xsl:with-param name="page" select="$page"/>
			</xsl:apply-templates>
		</sup>
	</xsl:template>

	<!-- linkend to an xml:id becomes page.html#id (plain text when links are off or the target
	     is missing); a URL stays a link. -->
	<xsl:template match="d:link">
		<xsl:variable name="url" select="(@url | @xlink:href | @linkend[starts-with(., 'http:') or starts-with(., 'https:') or starts-with(., 'mailto:')])[1]"/>
		<xsl:variable name="target" select="key('id', @linkend)[1]"/>
		<xsl:choose>
			<xsl:when test="$url">
				<a href="{$url}">
					<xsl:apply-templates/>
					<xsl:if test="not(node())"><xsl:value-of select="$url"/></xsl:if>
				</a>
			</xsl:when>
			<xsl:when test="$target and $enableLinks">
				<a>
					<xsl:attribute name="href"><xsl:apply-templates select="$target" mode="href"/></xsl:attribute>
					<xsl:apply-templates/>
					<xsl:if test="not(node())"><xsl:value-of select="$target/d:title"/></xsl:if>
				</a>
			</xsl:when>
			<xsl:otherwise>
				<xsl:apply-templates/>
			</xsl:otherwise>
		</xsl:choose>
	</xsl:template>

	<xsl:template match="processing-instruction('lb')">
		<br/>
	</xsl:template>

	<!-- Fields: the page number and count of the site's pages, the document title. The date and
	     time fields have no value here: the transform is not given the publishing time. -->
	<xsl:template match="processing-instruction('twfield')">
		<xsl:param name="page"/>
		<xsl:variable name="name" select="substring-before(substring-after(., 'name=&quot;'), '&quot;')"/>
		<xsl:choose>
			<xsl:when test="$name = 'document-title'">
				<xsl:value-of select="$title"/>
			</xsl:when>
			<xsl:when test="$name = 'page-number'">
				<xsl:value-of select="$page"/>
			</xsl:when>
			<xsl:when test="$name = 'page-count'">
				<xsl:value-of select="$pageCount"/>
			</xsl:when>
		</xsl:choose>
	</xsl:template>

</xsl:stylesheet>
